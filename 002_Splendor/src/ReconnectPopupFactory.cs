/*
 * Tells the UI factory to load the ReconnectPopup asset from the mainmenu.ab bundle.
 */
using BaseUI;

namespace Splendor
{
    public class ReconnectPopupFactory : UIFactory
    {
        public override string AssetPath()
        {
            return "mainmenu.ab";
        }

        public override string UIName()
        {
            return "ReconnectPopup";
        }
    }
}
