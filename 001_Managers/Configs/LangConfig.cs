/*
 * Config type declaring no fields; both constructors have empty bodies.
 */
namespace Configs
{
    public class LangConfig : AbstractConfig<LangConfig>
    {
        public LangConfig()
        {
        }

        public LangConfig(Action finishCallback) : base(finishCallback)
        {
        }
    }
}
