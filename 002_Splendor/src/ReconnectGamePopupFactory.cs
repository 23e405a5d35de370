/*
 * Supplies the main menu asset bundle path and prefab name for the reconnect popup.
 */
using BaseUI;

namespace Splendor
{
    public class ReconnectGamePopupFactory : UIFactory
    {
        public override string AssetPath()
        {
            return Constant.AssetBundles_mainmenu;
        }

        public override string UIName()
        {
            return "ReconnectGamePopup";
        }
    }
}
