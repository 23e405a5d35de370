/*
 * Supplies the main menu asset bundle path and prefab name for the player info popup.
 */
using BaseUI;

namespace Splendor
{
    public class PlayerInfoPopupFactory : UIFactory
    {
        public override string AssetPath()
        {
            return Constant.AssetBundles_mainmenu;
        }

        public override string UIName()
        {
            return "PlayerInfoPopup";
        }
    }
}
