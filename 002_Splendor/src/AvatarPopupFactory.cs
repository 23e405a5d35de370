/*
 * Reports the bundle mainmenu.ab and the UI name AvatarPopup as this factory's answers for the
 * avatar popup.
 */
using UnityEngine;
using BaseUI;
using Managers;

namespace Splendor
{
    public class AvatarPopupFactory : UIFactory
    {
        public override string AssetPath()
        {
            return "mainmenu.ab";
        }

        public override string UIName()
        {
            return "AvatarPopup";
        }
    }
}
