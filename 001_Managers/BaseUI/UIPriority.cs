/*
 * Priority constants; Animation is the default priority of the UIAnimation constructors.
 */
namespace BaseUI
{
    public static class UIPriority
    {
        public const int Animation = 1;
    }
}
