/*
 * Config row holding stageId, round and a param string; the constructors assign none of these
 * fields.
 */
namespace Configs
{
    public class GuideRobotOperateConfig : AbstractConfig<GuideRobotOperateConfig>
    {
        public int stageId;
        public int round;
        public string param;

        public GuideRobotOperateConfig()
        {
        }

        public GuideRobotOperateConfig(Action finishCallback) : base(finishCallback)
        {
        }
    }
}
