/*
 * Carries the server's signal that a player may start operating, with that player's id and the
 * step id.
 */
using Nice.Proto;

namespace Splendor
{
    public class PlayerStartOperateDTO : AbstractDTO
    {

        public int stepId;
        public int playerId;
        public override AbstractDTO ParseProto(GameLogicBroadcastInfo info)
        {
            var data = info.PlayerStartOperate;
            playerId = data.PlayerId;
            stepId = data.StepId;
            return this;
        }
    }
}
