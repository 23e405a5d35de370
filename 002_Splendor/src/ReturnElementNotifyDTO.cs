/*
 * Carries just the player id from the return-element notification.
 */
using Nice.Proto;

namespace Splendor
{
    public class ReturnElementNotifyDTO : AbstractDTO
    {
        public int playerId;

        public override AbstractDTO ParseProto(GameLogicBroadcastInfo info)
        {
            playerId = info.ReturnElementNotify.PlayerId;
            return this;
        }
    }
}
