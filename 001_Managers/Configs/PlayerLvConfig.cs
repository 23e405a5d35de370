/*
 * Config row holding one int exp; the callback constructor only forwards to AbstractConfig.
 */
namespace Configs
{
    public class PlayerLvConfig : AbstractConfig<PlayerLvConfig>
    {
        public int exp;

        public PlayerLvConfig()
        {
        }

        public PlayerLvConfig(Action finishCallback) : base(finishCallback)
        {
        }
    }
}
