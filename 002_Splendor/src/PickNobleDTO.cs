/*
 * Carries the server's notice that a player took a noble: the player id, the noble's index and a
 * score value copied from the broadcast.
 */
using Nice.Proto;

namespace Splendor
{
    public class PickNobleDTO : AbstractDTO
    {
        
        public int playerId;
        public int nobleIdx;
        public int score;
        public override AbstractDTO ParseProto(GameLogicBroadcastInfo info)
        {
            var data = info.PickNoble;
            playerId = data.PlayerId;
            nobleIdx = data.NobleIdx;
            score = data.Score;
            return this;
        }
    }
}
