/*
 * Config row of a food card: level, score, element id, a requireFoodElements string and a
 * guideCard flag; neither constructor sets them.
 */
namespace Configs
{
    public class FoodConfig : AbstractConfig<FoodConfig>
    {
        public int lv;
        public int score;
        public int foodElement;
        public string requireFoodElements;
        public bool guideCard;

        public FoodConfig()
        {
        }

        public FoodConfig(Action finishCallback) : base(finishCallback)
        {
        }
    }
}
