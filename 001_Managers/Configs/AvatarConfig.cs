/*
 * Config row type with one path string; the callback constructor only forwards to AbstractConfig.
 */
namespace Configs
{
    public class AvatarConfig : AbstractConfig<AvatarConfig>
    {
        public string path;

        public AvatarConfig()
        {
        }

        public AvatarConfig(Action finishCallback) : base(finishCallback)
        {
        }
    }
}
