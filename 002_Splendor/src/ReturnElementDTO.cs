/*
 * Carries the server's report of a player returning an element: the player id, one foodElementId,
 * and per-type element counts filled with Add from the broadcast map.
 */
using System.Collections.Generic;
using Nice.Proto;

namespace Splendor
{
    public class ReturnElementDTO : AbstractDTO
    {
        
        public int playerId = 0;
        public int foodElementId = 0;
        public Dictionary<int, int> eleNums = new Dictionary<int, int>();
        public override AbstractDTO ParseProto(GameLogicBroadcastInfo info)
        {
            ReturnElementBroadcast data = info.ReturnElement;
            playerId = data.PlayerId;
            foodElementId = data.FoodElementId;
            foreach (var item in data.EleNums)
            {
                eleNums.Add(item.Key, item.Value);
            }
            return this;
        }
    }
}
