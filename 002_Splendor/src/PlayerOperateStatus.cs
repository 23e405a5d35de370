/*
 * Runs one player's turn at a time. Enter takes the next id from ROUND_PLAYER_LIST, or flags the
 * round as over when the list is empty, and Tick then moves to RoundEndStatus. An operation picks
 * elements, buys a card or reserves one. The turn may then detour to returning elements or picking
 * a noble before a new PlayerOperateStatus starts the next turn.
 */
using System.Collections.Generic;
using Google.Protobuf.Collections;
using Nice.Proto;

namespace Splendor {
    public class PlayerOperateStatus : GameStatus {
        /// <summary>
        /// 开始玩家回合
        /// </summary>
        public override void Enter(LocalSplendorGameLogic logic) {
            var playerIds = (List<int>)logic.Payloads[LogicPayloads.ROUND_PLAYER_LIST];
            if (playerIds.Count == 0) {
                logic.Payloads[LogicPayloads.ROUND_END] = true;
                return;
            }

            //轮到下位玩家操作
            logic.Payloads[LogicPayloads.ROUND_END] = false;
            int playerId = playerIds[0];
            // Removing the id is what advances the round, since re-entering this status takes the
            // following player.
            playerIds.RemoveAt(0);
            logic.Payloads[LogicPayloads.OPERATE_PLAYER_ID] = playerId;
            PlayerStartOperateDTO operate = new PlayerStartOperateDTO() {
                playerId = playerId
            };
            logic.BroadcastGameNotify(SplendorGameEvent.SvrPlayerStartOperate, operate);
        }

        public override void PlayerOperator(LocalSplendorGameLogic logic, Dictionary<string, object> param) {
            // A skip ends the turn with no action and no element or noble checks.
            if (param.ContainsKey("isSkip") && (bool)param["isSkip"]) {
                logic.ChangeStatus(new PlayerOperateStatus());
                return;
            }

            int playerId = (int)logic.Payloads[LogicPayloads.OPERATE_PLAYER_ID];
            int operateType = (int)param["operateType"];
            // operateType 1 picks elements, 2 buys a card and 3 reserves one; any other value does
            // nothing but still runs the checks below.
            if (operateType == 1) {
                //取珠宝
                var foodElementIds = (List<int>)param["foodElementIds"];
                var dto = new PlayerPickEleDTO();
                foreach (var id in foodElementIds) {
                    int newNum = logic.AddElementToPlayer(playerId, id);
                    dto.eleNums[id] = newNum;
                    dto.foodElementIds.Add(id);
                }

                dto.playerId = playerId;
                logic.BroadcastGameNotify(SplendorGameEvent.SvrPickEle, dto);
            }
            else if (operateType == 2) {
                //先尝试在牌面购买
                var foodStatus = (int)param["foodStatus"];
                var lv = (int)param["lv"];
                var idx = (int)param["idx"];
                logic.BuyFood(playerId, lv, idx, foodStatus);
            }
            else if (operateType == 3) {
                var lv = (int)param["lv"];
                var idx = (int)param["idx"];
                logic.StoreFood(playerId, lv, idx);
            }

            //检查回合是否应该结束
            var player = logic.Game.Players[playerId];
            // Holding more than 10 elements sends the player to return some first, and the noble
            // check below is then not made for this turn.
            if (player.AllElementNum() > 10) {
                //超过10个珠宝 还要子弹
                logic.ChangeStatus(new ReturnElementStatus());
                return;
            }

            //检查贵族
            var nobles = logic.CheckNoble(playerId);
            if (nobles.Count > 0) {
                logic.Payloads[LogicPayloads.PICK_NOBLES] = nobles;
                logic.ChangeStatus(new PickNobleStatus());
                return;
            }

            logic.ChangeStatus(new PlayerOperateStatus());
        }

        public override void Tick(LocalSplendorGameLogic logic) {
            // Enter sets ROUND_END in both branches, so the key exists whenever Tick runs.
            bool isRoundEnd = (bool)logic.Payloads[LogicPayloads.ROUND_END];
            if (isRoundEnd) {
                logic.ChangeStatus(new RoundEndStatus());
            }
        }
    }
}
