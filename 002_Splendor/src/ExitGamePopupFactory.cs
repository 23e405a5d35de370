/*
 * Names the asset bundle and prefab that the exit-game confirmation popup is loaded from.
 */
using BaseUI;
using UnityEngine;

namespace Splendor
{
    public class ExitGamePopupFactory: UIFactory
    {
        public override string AssetPath()
        {
            return "splendor.ab";
        }

        public override string UIName()
        {
            return "ExitGamePopup";
        }
    }
}
