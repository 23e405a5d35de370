/*
 * Supplies the asset bundle path and prefab name the UI system loads for the main menu.
 */
using BaseUI;

namespace Splendor
{
    public class MainMenuUIFactory : UIFactory
    {
        public override string AssetPath()
        {
            return Constant.AssetBundles_splendor;
        }

        public override string UIName()
        {
            return "MainMenuUI";
        }
    }
}
