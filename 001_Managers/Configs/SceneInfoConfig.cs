/*
 * Config row of five strings (name, abs, poolAudios, initerPath, initerName); neither constructor
 * assigns them, so any left unset stay null.
 */
namespace Configs
{
    public class SceneInfoConfig : AbstractConfig<SceneInfoConfig>
    {
        public string name;
        public string abs;
        public string poolAudios;
        public string initerPath;
        public string initerName;

        public SceneInfoConfig()
        {
        }

        public SceneInfoConfig(Action finishCallback) : base(finishCallback)
        {
        }
    }
}
