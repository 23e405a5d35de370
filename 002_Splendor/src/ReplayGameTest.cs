/*
 * Test scene that caches a guest profile, loads the locally saved replay list, and opens GameScene
 * in offline replay mode for the first replay id in that list.
 */
using System.Collections.Generic;
using Managers;
using Nice.Proto;
using UnityEngine;

namespace Splendor
{
    public class ReplayGameTest : SceneLoader
    {
        protected override void OnLoadFinish0(Dictionary<string, object> param)
        {
            DataManager.GetInst().PutCacheData("playerInfo", new PlayerInfo {PlayerName = "guest", Avatar = "Avatar_1"});
            var localReplay = new LocalReplay();
            // Load fills localReplay through the ref parameter, starting from the empty instance
            // created above.
            DataManager.GetInst().Load(typeof(LocalReplay), LocalReplay.Parser, ref localReplay);
            Debug.Log(localReplay);
            foreach (var repId in localReplay.RepId)
            {
                LoadSceneManager.GetInst().LoadScene("GameScene", new Dictionary<string, object>()
                {
                    {"stageId", 0},
                    {"gameType", GameType.Replay},
                    {"replayId", repId},
                    {"isOnline", false}
                });
                // The break ends the loop after its first pass, so only the first replay id is
                // played. With no ids, no scene is loaded.
                break;
            }
        }

        /// <summary>
        /// Leaving for GameScene closes the popups, which plays a sound from uiaudios.
        /// </summary>
        protected override List<string> RefAbs()
        {
            return new List<string> { "uiaudios.ab" };
        }
    }
}
