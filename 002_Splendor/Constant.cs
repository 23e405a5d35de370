/*
 * Constant strings for asset bundle names and a table id; because they are const, their values are
 * copied into each caller at compile time.
 */
namespace Splendor
{
    public static class Constant
    {
        public const string AssetBundles_splendor = "splendor.ab";
        public const string AssetBundles_mainmenu = "mainmenu.ab";
        public const string AssetBundles_uiaudios = "uiaudios.ab";
        public const string PlayerInfoTableId = "0";
    }
}
