/*
 * Lets the current player choose one of the nobles listed under PICK_NOBLES. Enter announces the
 * choices, and the nobleIdx sent back is awarded before play moves on.
 */
using System.Collections.Generic;
using Nice.Proto;

namespace Splendor {
    public class PickNobleStatus : GameStatus {
        public override void Enter(LocalSplendorGameLogic logic) {
            int playerId = (int)logic.Payloads[LogicPayloads.OPERATE_PLAYER_ID];
            var nobleIdxs = (List<int>)logic.Payloads[LogicPayloads.PICK_NOBLES];
            StartPickNobleDTO dto = new StartPickNobleDTO();
            dto.playerId = playerId;
            dto.nobles = nobleIdxs;
            logic.BroadcastGameNotify(SplendorGameEvent.SvrStartPickNoble, dto);
        }

        public override void PlayerOperator(LocalSplendorGameLogic logic, Dictionary<string, object> param) {
            int playerId = (int)logic.Payloads[LogicPayloads.OPERATE_PLAYER_ID];
            int nobleIdx = (int)param["nobleIdx"];
            logic.PickNoble(playerId, nobleIdx);
            // A new PlayerOperateStatus advances to the next player in the round.
            logic.ChangeStatus(new PlayerOperateStatus());
        }
    }
}
