/*
 * Starts a round by bumping Game.Round and queuing every player id, in the order Players
 * enumerates them, for PlayerOperateStatus to take one at a time.
 */
using System.Collections.Generic;

namespace Splendor {
    public class RoundStartStatus : GameStatus {
        public override void Enter(LocalSplendorGameLogic logic) {
            //列出本轮玩家
            List<int> playerIds = new List<int>();
            foreach (var player in logic.Game.Players.Values) {
                playerIds.Add(player.PlayerInfo.PlayerId);
            }

            logic.Game.Round++;
            logic.Payloads[LogicPayloads.ROUND_PLAYER_LIST] = playerIds;
        }

        public override void Tick(LocalSplendorGameLogic logic) {
            logic.ChangeStatus(new PlayerOperateStatus());
        }
    }
}
