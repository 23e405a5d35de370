namespace Splendor
{
    /// <summary>
    /// FoodCardInfo.Status of a card; board cards stay 0.
    /// </summary>
    public static class FoodStatus
    {
        public const int InHand = 3;
    }
}
