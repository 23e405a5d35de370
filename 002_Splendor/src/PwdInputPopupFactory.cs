/*
 * Supplies the asset bundle path and prefab name the UI system loads for the room password popup.
 */
using BaseUI;

namespace Splendor
{
    public class PwdInputPopupFactory : UIFactory
    {
        public override string AssetPath()
        {
            return Constant.AssetBundles_splendor;
        }

        public override string UIName()
        {
            return "PwdInputPopup";
        }
    }
}
