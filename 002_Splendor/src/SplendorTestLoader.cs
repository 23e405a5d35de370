using System.Collections.Generic;
using BaseUI;
using Managers;

namespace Splendor
{
    /// <summary>
    /// Test scene that opens the card and token preview UI.
    /// </summary>
    public class SplendorTestLoader : SceneLoader
    {
        protected override void OnLoadFinish0(Dictionary<string, object> param)
        {
            UIManager.GetInst().CreateUI<SplendorTestUI>(new SplendorTestUICreator());
        }

        /// <summary>
        /// The preview UI and its items come from the splendor bundle; opening a UI plays a sound
        /// from uiaudios.
        /// </summary>
        protected override List<string> RefAbs()
        {
            return new List<string>()
            {
                "splendor.ab",
                "uiaudios.ab",
            };
        }
    }
}
