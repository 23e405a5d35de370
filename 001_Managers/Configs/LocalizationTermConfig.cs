/*
 * Config row of a term string, an int localizationTypeId and a value string; the constructors
 * assign none of them.
 */
namespace Configs
{
    public class LocalizationTermConfig : AbstractConfig<LocalizationTermConfig>
    {
        public string term;
        public int localizationTypeId;
        public string value;

        public LocalizationTermConfig()
        {
        }

        public LocalizationTermConfig(Action finishCallback) : base(finishCallback)
        {
        }
    }
}
