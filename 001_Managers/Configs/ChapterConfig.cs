/*
 * Config row holding a name string; its callback constructor just forwards to AbstractConfig.
 */
namespace Configs
{
    public class ChapterConfig : AbstractConfig<ChapterConfig>
    {
        public string name;

        public ChapterConfig()
        {
        }

        public ChapterConfig(Action finishCallback) : base(finishCallback)
        {
        }
    }
}
