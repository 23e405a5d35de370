/*
 * Scene loader for the main menu: it loads the player record saved under key "0", handing Load a
 * guest player (id 0, level 1) as the default. It turns the record into a Splendor.PlayerInfo,
 * caches it under "playerInfo" and opens SplendorMainMenu with it. RefAbs names the same six
 * bundles as LoginLoader.
 */
using System.Collections.Generic;
using UnityEngine;
using Managers;
using BaseUI;
using Nice.Proto;
using UnityEngine.UI;
using Util;

namespace Splendor
{
    public class MainMenuLoader : SceneLoader
    {
        protected override void OnLoadFinish0(Dictionary<string, object> param)
        {
            LogUtil.Log("update 5", "MainMenuLoader");
            var defaultPlayer = new Nice.Proto.PlayerInfo
            {
                PlayerId = 0,
                PlayerName = "guest",
                Avatar = "Avatar_" + Random.Range(1, 3),
                Lv = 1,
                Exp = 0,
                GuideId = 0
            };
            var playerInfo = DataManager.GetInst().Load(
                "0",
                typeof(Nice.Proto.PlayerInfo),
                Nice.Proto.PlayerInfo.Parser,
                defaultPlayer,
                false);
            var playerInfoData = Splendor.PlayerInfo.ParseProto(playerInfo);
            DataManager.GetInst().PutCacheData("playerInfo", playerInfoData);
            UIManager.GetInst().CreateUI<SplendorMainMenu>(new SplendorMainMenuFactory(), new Dictionary<string, object> { { "playerInfo", playerInfoData } }, UIIntroType.Move);
        }

        protected override List<string> RefAbs()
        {
            var l = new List<string>();
            l.Add("splendor.ab");
            l.Add("baseui.ab");
            l.Add("mainmenu.ab");
            l.Add("avatar.ab");
            l.Add("uiaudios.ab");
            l.Add("gameaudios.ab");
            return l;
        }
    }
}
