/*
 * Maps RoomGameUI to its asset in the splendor.ab bundle for the UI factory to load.
 */
using BaseUI;

namespace Splendor
{
    public class RoomGameUIFactory : UIFactory
    {
        public override string AssetPath()
        {
            return "splendor.ab";
        }

        public override string UIName()
        {
            return "RoomGameUI";
        }
    }
}
