/*
 * Decides after each round whether the match ends, at round 50 or once GAME_END is set, or whether
 * another round starts.
 */
namespace Splendor {
    public class RoundEndStatus : GameStatus {
        public override void Enter(LocalSplendorGameLogic logic) {
        }

        public override void Tick(LocalSplendorGameLogic logic) {
            // The work is done in Tick, which ChangeStatus calls right after Enter.
            if (logic.Game.Round >= 50) {
                logic.ChangeStatus(new GameEndStatus());
                return;
            }

            if (logic.Payloads.ContainsKey(LogicPayloads.GAME_END) &&
                (bool)logic.Payloads[LogicPayloads.GAME_END]) {
                logic.ChangeStatus(new GameEndStatus());
                return;
            }

            logic.ChangeStatus(new RoundStartStatus());
        }
    }
}
