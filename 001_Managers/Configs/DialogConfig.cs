/*
 * Config row holding one needWait flag; the callback constructor just forwards to AbstractConfig.
 */
namespace Configs
{
    public class DialogConfig : AbstractConfig<DialogConfig>
    {
        public bool needWait;

        public DialogConfig()
        {
        }

        public DialogConfig(Action finishCallback) : base(finishCallback)
        {
        }
    }
}
