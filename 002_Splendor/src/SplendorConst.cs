/*
 * Key names used for entries in SplendorGameUI.UIPayload.
 */
namespace Splendor
{
    public class SplendorConst
    {
        public const string FoodElements = "FoodElements";
        public const string FoodCard = "FoodCard";
        public const string OperateType = "OperateType";
    }
}
