/*
 * Replays a saved match through the local status chain. It loads the replay proto from the server
 * or from local storage, rebuilds Game from the recorded initial state and starts at
 * RoundStartStatus. Each PlayerOperator call ignores its input and feeds the next recorded step to
 * the current status instead, and SaveRep is overridden so the replay is never saved again.
 */
using System.Collections.Generic;
using Configs;
using Google.Protobuf;
using Managers;
using Nice.Proto;
using UnityEngine;
using DataManager = Managers.DataManager;
using EventManager = Managers.EventManager;

namespace Splendor {
    public class ReplayGameLogic : LocalSplendorGameLogic {
        private Nice.Proto.GameReplay gameReplay;
        private List<GameReplayStep> steps;
        private int stepCount = 0;

        public override void InitGame(GameStartType startType, SplendorGameInfo splendorGame, GamePlayerInfo selfInfo) {
            int repId = startType.ReplayId;
            if (startType.isOnline) {//在线回放  
                NetManager.WriteProto(ProtoMessageID.ReplayInfoReq, new ReplayInfoReq {
                    ReplayId = repId
                }, (msg) => {
                    ReplayInfoResp resp = ReplayInfoResp.Parser.ParseFrom(msg.MsgBody);
                    gameReplay = resp.GameReplay;
                    LoadRepFinish();
                });
            }
            else {//本地回放
                gameReplay = new Nice.Proto.GameReplay();
                DataManager.GetInst()
                    .Load(repId.ToString(), typeof(Nice.Proto.GameReplay), Nice.Proto.GameReplay.Parser, ref gameReplay);
                LoadRepFinish();
            }
        }

        void LoadRepFinish() {
            steps = new List<GameReplayStep>();
            foreach (var step in gameReplay.Operates) {
                steps.Add(GameReplayStep.ParseProto(step));
            }

            // Game has to be rebuilt before the start broadcast and the first status read it.
            Game = SplendorGameInfo.ParseProto(gameReplay.InitStatus);
            GameInfoDTO gameInfoDto = new GameInfoDTO { gameInfo = Game };
            Game.Config = Configs.StageConfig.findById(gameReplay.InitStatus.StageId);
            BroadcastGameNotify(SplendorGameEvent.SvrGameStart, gameInfoDto);
            ChangeStatus(new RoundStartStatus());
        }

        public override void PlayerOperator(Dictionary<string, object> param) {
            if (steps.Count > 0) {
                stepCount++;
                Util.LogUtil.Log($"replay step {stepCount}", "Replay");
                var step = steps[0];
                steps.RemoveAt(0);
                // A type 2 step is the end marker and is consumed without effect, as is any call
                // made after the steps run out.
                if (step.stepType == 2) {
                    return;
                }

                param = SplendorGameUtil.PlayerOperateToMap(step.operate);
                // Calling the status directly bypasses the base PlayerOperator, so replayed steps
                // are not recorded again.
                currentStatus.PlayerOperator(this, param);
            }
        }

        public override void SaveRep(bool isDebug, Dictionary<int, int> playerRanks = null) {
            //不需要保存
        }
    }
}
