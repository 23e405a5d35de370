/*
 * Config row with three strings (img, borderColor, frameImg) and a canOperate flag; neither
 * constructor assigns any of them.
 */
namespace Configs
{
    public class FoodElementConfig : AbstractConfig<FoodElementConfig>
    {
        public string img;
        public string borderColor;
        public string frameImg;
        public bool canOperate;

        public FoodElementConfig()
        {
        }

        public FoodElementConfig(Action finishCallback) : base(finishCallback)
        {
        }
    }
}
