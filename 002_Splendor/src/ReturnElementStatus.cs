/*
 * Makes the current player give back elements one at a time until they hold 10 or fewer. Each
 * operation returns one unit of foodElementId to the bank and broadcasts the player's new count.
 * The status re-enters itself while the total is still above 10, then passes play to the next
 * player.
 */
using System.Collections.Generic;
using Nice.Proto;

namespace Splendor {
    public class ReturnElementStatus : GameStatus {
        public override void Enter(LocalSplendorGameLogic logic) {
            int playerId = (int)logic.Payloads[LogicPayloads.OPERATE_PLAYER_ID];
            ReturnElementNotifyDTO dto = new ReturnElementNotifyDTO();
            dto.playerId = playerId;
            logic.BroadcastGameNotify(SplendorGameEvent.SvrPlayerReturnElement, dto);
        }

        public override void PlayerOperator(LocalSplendorGameLogic logic, Dictionary<string, object> param) {
            //还珠宝 currentPayload = {operator:{1:faid1,}}
            int foodElementId = (int)param["foodElementId"];
            int playerId = (int)logic.Payloads[LogicPayloads.OPERATE_PLAYER_ID];
            var playerInfo = logic.Game.Players[playerId];
            Dictionary<int, int> eleNums = new Dictionary<int, int>();
            playerInfo.FoodElements[foodElementId]--;
            eleNums[foodElementId] = playerInfo.FoodElements[foodElementId];
            logic.Game.FoodElements[foodElementId]++;
            ReturnElementDTO dto = new ReturnElementDTO();
            dto.foodElementId = foodElementId;
            dto.playerId = playerId;
            dto.eleNums = eleNums;
            logic.BroadcastGameNotify(SplendorGameEvent.SvrReturnElement, dto);
            // Example: a player holding 12 needs two operations; going from 12 to 11 re-enters
            // this status, and from 11 to 10 moves on.
            if (playerInfo.AllElementNum() > 10) {
                logic.ChangeStatus(new ReturnElementStatus());
                return;
            }

            logic.ChangeStatus(new PlayerOperateStatus());
        }
    }
}
