/*
 * Supplies the asset bundle path and prefab name the UI system loads for the online game popup.
 */
using BaseUI;

namespace Splendor
{
    public class OnlineGamePopupFactory : UIFactory
    {
        public override string AssetPath()
        {
            return Constant.AssetBundles_splendor;
        }

        public override string UIName()
        {
            return "OnlineGamePopup";
        }
    }
}
