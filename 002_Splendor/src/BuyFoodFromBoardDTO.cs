/*
 * Holds the server's report of a player buying a food card from the board, copied field by field
 * from the BuyFoodFromBoard part of the broadcast.
 */
using System.Collections.Generic;
using Nice.Proto;

namespace Splendor
{
    public class BuyFoodFromBoardDTO : AbstractDTO
    {
        
        public int lv = 0;
        public int playerId = 0;
        public int foodStatus = 0;
        public Dictionary<int, int> eleNums = new Dictionary<int, int>();
        public Dictionary<int, int> returnEle = new Dictionary<int, int>();
        public Dictionary<int, int> foodNums = new Dictionary<int, int>();
        public FoodCardInfo fillCard = null;
        public int idx = 0;
        public int score = 0;
        /// <summary>
        /// The dictionaries are filled with Add, so a second ParseProto call on the same instance
        /// would throw on repeated keys; ParseFrom creates a fresh instance each time.
        /// </summary>
        public override AbstractDTO ParseProto(GameLogicBroadcastInfo info)
        {
            BuyFoodFromBoardBroadcast data = info.BuyFoodFromBoard;
            foreach (var item in data.EleNums)
            {
                eleNums.Add(item.Key, item.Value);
            }
            foreach (var item in data.ReturnEle)
            {
                returnEle.Add(item.Key, item.Value);
            }
            lv = data.Lv;
            playerId = data.PlayerId;
            foodStatus = data.FoodStatus;
            // fillCard stays null when the broadcast carries no replacement card, so readers must
            // test it before use.
            if (data.FillCard != null)
            {
                fillCard = FoodCardInfo.ParseProto(data.FillCard);
            }
            idx = data.Idx;
            foreach (var item in data.FoodNums)
            {
                foodNums.Add(item.Key, item.Value);
            }
            score = data.Score;
            return this;
        }
    }
}
