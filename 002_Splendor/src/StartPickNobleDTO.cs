/*
 * Carries the server's offer of nobles to a player: the player id and a copy of the noble list
 * from the StartPickNoble broadcast.
 */
using System.Collections.Generic;
using Nice.Proto;

namespace Splendor {
    public class StartPickNobleDTO : AbstractDTO
    {
        
        public int playerId;
        public List<int> nobles = new List<int>();
        public override AbstractDTO ParseProto(GameLogicBroadcastInfo info)
        {
            var data = info.StartPickNoble;
            playerId = data.PlayerId;
            nobles = new List<int>(data.Nobles);
            return this;
        }
    }
}
