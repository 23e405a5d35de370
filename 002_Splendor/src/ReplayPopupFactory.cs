/*
 * Points the UI factory at the ReplayPopup asset inside the mainmenu.ab bundle.
 */
using BaseUI;
using UnityEngine;

namespace Splendor
{
    public class ReplayPopupFactory : UIFactory
    {
        public override string AssetPath()
        {
            return "mainmenu.ab";
        }

        public override string UIName()
        {
            return "ReplayPopup";
        }
    }
}
