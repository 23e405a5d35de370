using System.Collections.Generic;
using Managers;

namespace Splendor
{
    /// <summary>
    /// Opens the older menu (MainMenuUI: the game start screen and the chapters) with the saved
    /// player, or a guest if none is stored.
    /// </summary>
    public class MainMenuUILoader : SceneLoader
    {
        protected override void OnLoadFinish0(Dictionary<string, object> param)
        {
            var player = new Nice.Proto.PlayerInfo { PlayerName = "guest", Avatar = "Avatar_1", Lv = 1 };
            DataManager.GetInst().Load("0", typeof(Nice.Proto.PlayerInfo), Nice.Proto.PlayerInfo.Parser, ref player);
            DataManager.GetInst().PutCacheData("playerInfo", PlayerInfo.ParseProto(player));
            UIManager.GetInst().CreateUI<MainMenuUI>(new MainMenuUIFactory());
        }

        protected override List<string> RefAbs()
        {
            return new List<string> { "splendor.ab", "baseui.ab", "avatar.ab", "uiaudios.ab", "gameaudios.ab" };
        }
    }
}
