/*
 * Drives a match whose rules run elsewhere. Operations are sent out as PlayerOperateReq, and each
 * GameLogicBroadcastInfo from the network is turned back into a DTO and rebroadcast locally. A
 * listener GameObject owns the subscriptions, so destroying it on CliExitGameUi or on a scene
 * change removes them.
 */
using System.Collections.Generic;
using Google.Protobuf;
using Managers;
using Nice.Proto;
using UnityEngine;

namespace Splendor {
    public class OnlineGameLogic : SplendorGameLogic {
        /// <summary>
        /// Owner of the net and event listeners; its lifetime bounds this logic's subscriptions.
        /// </summary>
        public GameObject listener;

        public override void InitGame(GameStartType startType, SplendorGameInfo splendorGame, GamePlayerInfo selfInfo) {
            listener = new GameObject("OnlineGameLogic");
            EventManager.GetInst().ListenNetEvent(listener, ProtoMessageID.GameLogicBroadcastInfo,
                GameLogicBroadcastInfo.Parser,
                OnGameLogicBroadcast);
            // For an online game it tells the server it is ready and waits for broadcasts. Otherwise
            // it replays the supplied GameInfo to the UI right away and announces the current
            // operator.
            if (startType.GameType == GameType.Online
                ) {
                NetManager.WriteProto(ProtoMessageID.GameStartReady, new EmptyReq());
            }
            else {
                GameInfoDTO gameInfoDto = new GameInfoDTO { gameInfo = startType.GameInfo };
                BroadcastGameNotify(SplendorGameEvent.SvrGameStart, gameInfoDto);
                PlayerStartOperateDTO operate = new PlayerStartOperateDTO() {
                    playerId = startType.GameInfo.OperatePlayerId
                };
                BroadcastGameNotify(SplendorGameEvent.SvrPlayerStartOperate, operate);
            }

            EventManager.GetInst().ListenEvent(listener, SplendorGameEvent.CliExitGameUi, (msg) => {
                    GameObjectManager.DestroyGameObject(listener);
                }
            );
            EventManager.GetInst().AddChangeSceneClearListener(listener);
        }

        void OnGameLogicBroadcast(IMessage msg) {
            GameLogicBroadcastInfo broadcastInfo = (GameLogicBroadcastInfo)msg;
            var msgId = broadcastInfo.MsgId;
            var broadcastId = broadcastInfo.BroadcastId;
            // msgId selects which DTO type to parse, and the broadcastId is passed on along with
            // it.
            var dto = AbstractDTO.ParseFrom(msgId, broadcastInfo);
            BroadcastGameNotify(msgId, dto, broadcastId);
        }

        public override void PlayerOperator(Dictionary<string, object> param) {
            var operateDto = SplendorGameUtil.ParsePlayerOperateFromMap(param);
            // No local state changes here; the results arrive later as broadcasts.
            NetManager.WriteProto(ProtoMessageID.PlayerOperateReq, operateDto);
        }
    }
}
