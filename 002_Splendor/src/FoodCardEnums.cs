/*
 * Enums naming where a food card lies and its selection state.
 */
namespace Splendor
{
	public enum FoodCardPos
	{
		Board = 0,
		Store = 1,
	}

	public enum FoodCardStatus
	{
		Normal = 0,
		Selected = 1,
		Operated = 2,
	}
}
