/*
 * Config row of two ints and an effParam string; the callback constructor only forwards to
 * AbstractConfig.
 */
namespace Configs
{
    public class GuideEffectConfig : AbstractConfig<GuideEffectConfig>
    {
        public int guideId;
        public int effType;
        public string effParam;

        public GuideEffectConfig()
        {
        }

        public GuideEffectConfig(Action finishCallback) : base(finishCallback)
        {
        }
    }
}
