/*
 * Config row of two strings, name and avatar; the callback constructor only forwards to
 * AbstractConfig.
 */
namespace Configs
{
    public class RobotConfig : AbstractConfig<RobotConfig>
    {
        public string name;
        public string avatar;

        public RobotConfig()
        {
        }

        public RobotConfig(Action finishCallback) : base(finishCallback)
        {
        }
    }
}
