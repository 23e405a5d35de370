using BaseUI;

namespace Splendor
{
    /// <summary>
    /// Tells the UI manager which bundle and prefab hold SplendorGameUI.
    /// </summary>
    public class SplendorGameUICreator: UIFactory
    {
        public override string AssetPath()
        {
            return "splendor.ab";
        }

        public override string UIName()
        {
            return nameof(SplendorGameUI);
        }
    }
}
