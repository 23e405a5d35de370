/*
 * Gives the UI factory the SettingsPopup asset name and its mainmenu.ab bundle.
 */
using BaseUI;

namespace Splendor
{
    public class SettingsPopupFactory : UIFactory
    {
        public override string AssetPath()
        {
            return "mainmenu.ab";
        }

        public override string UIName()
        {
            return "SettingsPopup";
        }
    }
}
