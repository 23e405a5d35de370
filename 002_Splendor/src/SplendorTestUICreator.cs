/*
 * UI factory that tells the UI manager to build the SplendorUI prefab from the splendor.ab bundle.
 */
using BaseUI;
using Managers;
using UnityEngine;

namespace Splendor {
    public class SplendorTestUICreator : UIFactory
    {
        public override string AssetPath()
        {
            return "splendor.ab";
        }

        public override string UIName()
        {
            return "SplendorUI";
        }

   }
}
