/*
 * Enum whose members start at 1, so default(BoardCardType), which is 0, names no member.
 */
namespace Splendor
{
    public enum BoardCardType
    {
        FoodCard = 1,
        BlindStoreCard = 2,
    }
}
