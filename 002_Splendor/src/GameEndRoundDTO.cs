/*
 * Marks an end-of-round broadcast; it reads no data from the message.
 */
using Nice.Proto;

namespace Splendor
{
    public class GameEndRoundDTO : AbstractDTO
    {
        public override AbstractDTO ParseProto(GameLogicBroadcastInfo info) {
            return this;
        }
    }
}
