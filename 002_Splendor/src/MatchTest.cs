/*
 * Test scene that caches a guest player profile and sends a login request. After the login reply
 * it sends a start-game request, and when the start-game notify arrives it loads GameScene as a
 * local robot game.
 */
using System.Collections.Generic;
using Google.Protobuf;
using Managers;
using Nice.Proto;

namespace Splendor
{
    public class MatchTest : SceneLoader
    {
        protected override void OnLoadFinish0(Dictionary<string, object> param)
        {
            DataManager.GetInst().PutCacheData("playerInfo", new PlayerInfo {PlayerName = "guest", Avatar = "Avatar_1"});
            NetManager.WriteProto(ProtoMessageID.TapLoginReq, new TapLoginReq(), LoginFinish);
        }

        void LoginFinish(ServerMessage serverMessage)
        {
            // The notify listener is registered, bound to this gameObject, before StartGameReq is
            // sent, so the listener is already in place when the notify arrives.
            EventManager.GetInst().ListenNetEvent(gameObject, ProtoMessageID.StartGameNotify, StartGameNotify.Parser, msg =>
            {
                // The notify's content is not read. Stage 103 with a single robot of id 1 is
                // always loaded.
                LoadSceneManager.GetInst().LoadScene("GameScene", new Dictionary<string, object>
                {
                    {"stageId", 103}, {"gameType", GameType.LocalRobot}, {"gameRobotIds", new List<int> {1}}
                });
            });
            NetManager.WriteProto(ProtoMessageID.StartGameReq, new StartGameReq());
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
