/*
 * Carries the server's report that a player picked elements. It copies the player id, per-type
 * element counts, the foodElementIds list and per-type food counts from the PlayerPickEle
 * broadcast.
 */
using System.Collections.Generic;
using Nice.Proto;

namespace Splendor
{
    public class PlayerPickEleDTO : AbstractDTO
    {
        
        public int playerId;
        public Dictionary<int, int> eleNums = new Dictionary<int, int>();
        /// <summary>
        /// Keeps the broadcast's order and any repeated ids, unlike the keyed maps.
        /// </summary>
        public List<int> foodElementIds = new List<int>();
        public Dictionary<int, int> foodNums = new Dictionary<int, int>();
        public override AbstractDTO ParseProto(GameLogicBroadcastInfo info)
        {
            PlayerPickEleBroadcast data = info.PlayerPickEle;
            playerId = data.PlayerId;
            foreach (var item in data.EleNums)
            {
                eleNums.Add(item.Key, item.Value);
            }
            foreach (var item in data.FoodElementIds)
            {
                foodElementIds.Add(item);
            }
            foreach (var item in data.FoodNums)
            {
                foodNums.Add(item.Key, item.Value);
            }
            return this;
        }
    }
}
