/*
 * Supplies the UI factory with the SplendorMainMenu asset name and its splendor.ab bundle.
 */
using BaseUI;
using UnityEngine;

namespace Splendor
{
    public class SplendorMainMenuFactory : UIFactory
    {
        public override string AssetPath()
        {
            return "splendor.ab";
        }

        public override string UIName()
        {
            return "SplendorMainMenu";
        }
    }
}
