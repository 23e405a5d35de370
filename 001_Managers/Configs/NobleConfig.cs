/*
 * Config row of an int score and a reqFoods string; neither constructor sets either field.
 */
namespace Configs
{
    public class NobleConfig : AbstractConfig<NobleConfig>
    {
        public int score;
        public string reqFoods;

        public NobleConfig()
        {
        }

        public NobleConfig(Action finishCallback) : base(finishCallback)
        {
        }
    }
}
