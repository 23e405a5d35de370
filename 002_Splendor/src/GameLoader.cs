/*
 * Reads the scene parameters once loading finishes and starts a Splendor match. It branches on
 * gameType to collect a stage id, robot ids, replay settings or a saved game, then creates the
 * game UI and loads the stage guide. Last, it constructs SplendorGame with the local player. Every
 * branch casts values out of param, so a missing key throws KeyNotFoundException and a wrong type
 * throws InvalidCastException.
 */
using System.Collections.Generic;
using BaseUI;
using Configs;
using Managers;
using Nice.Proto;

namespace Splendor
{
    public class GameLoader : SceneLoader
    {
        protected override void OnLoadFinish0(Dictionary<string, object> param)
        {
            int gameType = (int) param["gameType"];
            
            
            
            List<int> gameRobotIds = new List<int>();
            int stageId = 0;

            int replayId = 0;
            bool isOnline = false;

            // The local player's id and profile come from the DataManager cache, so both must be
            // stored there before this scene loads.
            int playerId = (int) DataManager.GetInst().FindCacheData("playerId");
            List<GamePlayerInfo> gamePlayerInfos = new List<GamePlayerInfo>();
            PlayerInfo playerInfo = (PlayerInfo) DataManager.GetInst().FindCacheData("playerInfo");
            playerInfo.PlayerId = playerId;
            
            SplendorGameInfo gameInfo = null;
            
            GamePlayerInfo gamePlayerInfo = new GamePlayerInfo()
            {
                PlayerInfo = playerInfo
            };
            if (gameType == GameType.LocalRobot) {
                stageId = (int) param["stageId"];
                gamePlayerInfos.Add(gamePlayerInfo);

                gameRobotIds = (List<int>) param["gameRobotIds"];
            }else if (gameType == GameType.Online) {
                List<Nice.Proto.GamePlayerInfo> playerInfosProto = (List<Nice.Proto.GamePlayerInfo>) param["playerInfos"];
                foreach (var playerInfoProto in playerInfosProto) {
                    gamePlayerInfos.Add(Splendor.GamePlayerInfo.ParseProto(playerInfoProto));
                }

                // Online games use the stage whose config is marked online and whose player count
                // equals the number of players received.
                Dictionary<string, object> stageCond = new Dictionary<string, object>()
                {
                    {"online", true}, {"playerNum", gamePlayerInfos.Count}
                };
                stageId = StageConfig.findOne(stageCond).id;
            } else if (gameType == GameType.Replay) {
                // Replay and Restore leave stageId at 0, so LoadStageGuide below receives 0 for
                // them.
                replayId = (int) param["replayId"];
                isOnline = (bool) param["isOnline"];
            } else if (gameType == GameType.Restore) {
                gameInfo = (SplendorGameInfo) param["gameInfo"];
            }
            // The UI is created with fromPool false before SplendorGame, whose constructor
            // receives it together with the start settings.
            SplendorGameUI gameUI = UIManager.GetInst().CreateUI<SplendorGameUI>(new SplendorGameUICreator(), new Dictionary<string, object>()
            {
                { "gameType", gameType}
            }, fromPool: false);
            GameStartType gameStartType = new GameStartType()
            {
                StageId = stageId,
                GameType = gameType,
                ReplayId = replayId,
                isOnline = isOnline,
                GameRobotIds = gameRobotIds,
                GameInfo = gameInfo
            };
            GuideManager.GetInst().LoadStageGuide(stageId);
            new SplendorGame(gameStartType, gamePlayerInfo, gameUI);
        }
    }
}
