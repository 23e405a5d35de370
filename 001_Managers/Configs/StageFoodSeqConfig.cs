/*
 * Config row of three ints, stageId, idx and cardId; the callback constructor only forwards to
 * AbstractConfig.
 */
namespace Configs
{
    public class StageFoodSeqConfig : AbstractConfig<StageFoodSeqConfig>
    {
        public int stageId;
        public int idx;
        public int cardId;

        public StageFoodSeqConfig()
        {
        }

        public StageFoodSeqConfig(Action finishCallback) : base(finishCallback)
        {
        }
    }
}
