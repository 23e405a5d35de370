/*
 * Carries the server's report of a player storing a food card. It copies the positions,
 * blindCardId, per-type element and food counts, the foodElementIds list and, when present, the
 * stored card.
 */
using System.Collections.Generic;
using Nice.Proto;

namespace Splendor
{
    public class StoreFoodFromBoardDTO : AbstractDTO
    {
        
        public int playerId;
        public Dictionary<int, int> eleNums = new Dictionary<int, int>();
        public Dictionary<int, int> foodNums = new Dictionary<int, int>();
        public List<int> foodElementIds = new List<int>();
        public int idx;
        public int lv;
        public int storeIdx;
        public int blindCardId;
        public FoodCardInfo foodCardInfo;
        public override AbstractDTO ParseProto(GameLogicBroadcastInfo info)
        {
            StoreFoodFromBoardBroadcast data = info.StoreFoodFromBoard;
            playerId = data.PlayerId;
            idx = data.Idx;
            lv = data.Lv;
            storeIdx = data.StoreIdx;
            blindCardId = data.BlindCardId;
            // Filled with Add on a fresh instance, so keys match the broadcast map one to one.
            foreach (var item in data.EleNums)
            {
                eleNums.Add(item.Key, item.Value);
            }
            foreach (var item in data.FoodNums)
            {
                foodNums.Add(item.Key, item.Value);
            }
            foreach (var item in data.FoodElementIds)
            {
                foodElementIds.Add(item);
            }

            // foodCardInfo stays null when the broadcast has no card message, so readers must test
            // it before use.
            if (data.FoodCardInfo != null)
            {
                foodCardInfo = FoodCardInfo.ParseProto(data.FoodCardInfo);
            }
            return this;
        }
    }
}
