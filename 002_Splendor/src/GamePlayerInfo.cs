/*
 * Holds one player's in-game state: element tokens and bought-card counts per element type, stored
 * cards, score and readiness. It converts to and from Nice.Proto.GamePlayerInfo. CanBuy combines
 * FoodCardInfo.RequireElements, which lowers the cost by the bought-card counts, with the player's
 * element-6 stock, which covers shortfalls.
 */
using System.Collections.Generic;
using Nice.Proto;

namespace Splendor
{
    public class GamePlayerInfo
    {
        public bool IsRobot { get; set; }

        public int Score { get; set; }

        public PlayerInfo PlayerInfo { get; set; }

        public bool Ready { get; set; }

        public Dictionary<int, int> FoodElements { get; set; } = new Dictionary<int, int>();

        public Dictionary<int, int> BuyFoodCards { get; set; } = new Dictionary<int, int>();

        public Dictionary<int, FoodCardInfo> StoreCards { get; set; } = new Dictionary<int, FoodCardInfo>();

        /// <summary>
        /// Seeds element types 1 through 6 with zero, so direct lookups such as FoodElements[6] in
        /// CanBuy find a key.
        /// </summary>
        public GamePlayerInfo()
        {
            for (int i = 1; i <= 6; i++)
            {
                FoodElements[i] = 0;
                BuyFoodCards[i] = 0;
            }
        }

        /// <summary>
        /// Only PlayerInfo, Ready and Score are written; elements, bought cards, stored cards and
        /// IsRobot are not part of the built message.
        /// </summary>
        public Nice.Proto.GamePlayerInfo BuildProto()
        {
            Nice.Proto.GamePlayerInfo info = new Nice.Proto.GamePlayerInfo()
            {
                PlayerInfo = PlayerInfo.BuildProto(),
                Ready = Ready,
                Score = Score
            };
            return info;
        }

        public static GamePlayerInfo ParseProto(Nice.Proto.GamePlayerInfo proto) {
            GamePlayerInfo info = new GamePlayerInfo();
            info.PlayerInfo = Splendor.PlayerInfo.ParseProto(proto.PlayerInfo);
            info.Ready = proto.Ready;
            info.Score = proto.Score;
            // Stored cards arrive as a key-to-card-id map, so each rebuilt FoodCardInfo has only
            // CardId set and its other fields stay 0.
            info.StoreCards = new Dictionary<int, FoodCardInfo>();

            foreach (var storeCard in proto.StoreCards)
            {
                FoodCardInfo cardInfo = new FoodCardInfo();
                cardInfo.CardId = storeCard.Value;
                info.StoreCards[storeCard.Key] = cardInfo;
            }

            // Received counts overwrite the zero defaults; types absent from the message stay 0.
            foreach (var eleNum in proto.FoodElements)
            {
                info.FoodElements[eleNum.Key] = eleNum.Value;
            }

            foreach (var foodNum in proto.BuyFoods)
            {
                info.BuyFoodCards[foodNum.Key] = foodNum.Value;
            }

            return info;
        }

        //某个元素数量
        public int FoodElementNum(int elementId)
        {
            if (FoodElements.ContainsKey(elementId))
            {
                return FoodElements[elementId];
            }

            return 0;
        }

        //已有食物卡数量
        public int FoodNum(int elementId)
        {
            if (BuyFoodCards.ContainsKey(elementId))
            {
                return BuyFoodCards[elementId];
            }

            return 0;
        }
        

        public int AllElementNum()
        {
            int allEleNum = 0;
            foreach (var ele in FoodElements)
            {
                allEleNum += ele.Value;
            }

            return allEleNum;
        }

        /// <summary>
        /// Each shortfall is taken from the element-6 count, and the check fails once that goes
        /// negative. Example: requires {1:2, 2:2}, with 1 held of type 1, 2 of type 2 and 1 of type
        /// 6, leaves 0 to spare and returns true.
        /// </summary>
        public bool CanBuy(FoodCardInfo foodCardInfo) {
            Dictionary<int, int> requires = foodCardInfo.RequireElements(BuyFoodCards);
            int anyElementNums = FoodElements[6];
            foreach (var require in requires.Keys)
            {
                int val = requires[require];
                if (FoodElementNum(require) < val)
                {
                    anyElementNums -= val - FoodElementNum(require);
                    if (anyElementNums < 0)
                        return false;
                }
            }


            return true;
        }
    }
}
