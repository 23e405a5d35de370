/*
 * Names the asset bundle and prefab that the end-of-game popup is loaded from.
 */
using BaseUI;
using UnityEngine;

namespace Splendor
{
    public class EndPopupUIFactory: UIFactory
    {
        public override string AssetPath()
        {
            return "splendor.ab";
        }

        public override string UIName()
        {
            return "EndPopup";
        }
    }
}
