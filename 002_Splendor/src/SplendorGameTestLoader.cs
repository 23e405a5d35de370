using System.Collections.Generic;
using BaseUI;
using Managers;
using Nice.Proto;
using UnityEngine;

namespace Splendor
{
    /// <summary>
    /// Test scene that opens the game UI directly with cached player id 1 and no server.
    /// </summary>
    public class SplendorGameTestLoader : SceneLoader
    {
        protected override void OnLoadFinish0(Dictionary<string, object> param)
        {
            // The player id is cached before creating the UI so the UI can read it during
            // creation.
            DataManager.GetInst().PutCacheData("playerId", 1);
            DataManager.GetInst().PutCacheData("playerInfo", new PlayerInfo {PlayerId = 1});
            UIManager.GetInst().CreateUI<SplendorGameUI>(new SplendorGameUICreator(), new Dictionary<string, object> {{"gameType", GameType.LocalRobot}});
            // The player list is built but never passed anywhere.
            var players = new List<GamePlayerInfo>();
            var player = new GamePlayerInfo();
            players.Add(player);
        }

        /// <summary>
        /// The bundles must be loaded before the scene finishes loading, since the game UI draws
        /// on baseui assets and plays sounds from the audio bundles.
        /// </summary>
        protected override List<string> RefAbs()
        {
            var list = new List<string>()
            {
                "splendor.ab",
            };
            list.Add("baseui.ab");
            list.Add("uiaudios.ab");
            list.Add("gameaudios.ab");
            return list;
        }
    }
}
