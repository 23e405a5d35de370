/*
 * Config row holding one param string, left unparsed here; the callback constructor only forwards
 * to AbstractConfig.
 */
namespace Configs
{
    public class GameParamConfig : AbstractConfig<GameParamConfig>
    {
        public string param;

        public GameParamConfig()
        {
        }

        public GameParamConfig(Action finishCallback) : base(finishCallback)
        {
        }
    }
}
