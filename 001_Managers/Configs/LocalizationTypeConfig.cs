/*
 * Config row of two strings, codeFull and name; the callback constructor only forwards to
 * AbstractConfig.
 */
namespace Configs
{
    public class LocalizationTypeConfig : AbstractConfig<LocalizationTypeConfig>
    {
        public string codeFull;
        public string name;

        public LocalizationTypeConfig()
        {
        }

        public LocalizationTypeConfig(Action finishCallback) : base(finishCallback)
        {
        }
    }
}
