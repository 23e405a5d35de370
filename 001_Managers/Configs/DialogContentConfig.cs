/*
 * Config row of an int dialogId and three strings; neither constructor sets them, and the callback
 * one only forwards to AbstractConfig.
 */
namespace Configs
{
    public class DialogContentConfig : AbstractConfig<DialogContentConfig>
    {
        public int dialogId;
        public string charaImg;
        public string charaName;
        public string content;

        public DialogContentConfig()
        {
        }

        public DialogContentConfig(Action finishCallback) : base(finishCallback)
        {
        }
    }
}
