/*
 * Config row of eight fields of ints, strings and a float delay; neither constructor assigns them,
 * so any left unset keep 0, 0f or null.
 */
namespace Configs
{
    public class GuideConfig : AbstractConfig<GuideConfig>
    {
        public int stageId;
        public int prevGuideId;
        public int triggerEventType;
        public string triggerParam;
        public int recordId;
        public float delay;
        public int guideType;
        public string guideParam;

        public GuideConfig()
        {
        }

        public GuideConfig(Action finishCallback) : base(finishCallback)
        {
        }
    }
}
