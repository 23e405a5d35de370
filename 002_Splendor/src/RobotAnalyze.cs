/*
 * Summarises the cards the robot can act on, its reserved cards followed by every board card,
 * skipping empty slots. It records the range of card scores, the range of per-card requirement
 * totals, each element's total requirement, and each element's smallest nonzero requirement with
 * its range. Robot reads these values to score moves.
 */
using System.Collections.Generic;
using System.Linq;
using global::Configs;
using UnityEngine;
using Util;
using Managers;
namespace Splendor
{
    public class RobotAnalyze
    {
        /// <summary>
        /// Each range starts at the opposite extreme so the first card sets it; with no cards the
        /// extremes stay as they are.
        /// </summary>
        public int MaxScore { get; set; } = int.MinValue;
        public int MinScore { get; set; } = int.MaxValue;
        public int MaxCardReqElementNum { get; set; } = int.MinValue;
        public int MinCardReqElementNum { get; set; }= int.MaxValue;
        public int MaxClosestReqElementNum { get; set; } = int.MinValue;
        public int MinClosestReqElementNum { get; set; }= int.MaxValue;

        public Dictionary<int, int> ReqElementsNum { get; set; } = new Dictionary<int, int>();
        public Dictionary<int, int> ClosestReqElementsNums = new Dictionary<int, int>();
        public int AllReqElementNum { get; set; }

        public List<FoodCardInfo> AllFoodCards { get; set; } = new List<FoodCardInfo>();
        
        public RobotAnalyze(SplendorGameInfo gameInfo, GamePlayerInfo playerInfo, int storeNeedNumWeight = 2, int maxEle = 20)
        {
            // Keys 0 to 5 are created up front so += and Min can read them; any element id outside
            // 0 to 5 from RequireElements would throw on lookup.
            for (int i = 0; i <= 5; i++)
            {
                ReqElementsNum[i] = 0;
                ClosestReqElementsNums[i] = int.MaxValue;
            }
            var cards = new List<FoodCardInfo>(playerInfo.StoreCards.Values);
            foreach (var foodGroup in gameInfo.BoardFoodCards.Values)
            {
                cards.AddRange(foodGroup);
            }

            foreach (var food in cards)
            {
                // Board levels can hold null slots; these are skipped.
                if (food==null)
                    continue;
                var foodConfig =food.GetConfig();
                MaxScore = Mathf.Max(MaxScore, foodConfig.score);
                MinScore = Mathf.Min(MinScore, foodConfig.score);
                
                var reqs=food.RequireElements();
                int reqsNum = 0;
                foreach (var eleId in reqs.Keys)
                {
                    var num = reqs[eleId];
                    reqsNum += num;
                    AllReqElementNum += num;
                    ReqElementsNum[eleId] += num;
                }

                // Only nonzero requirements count here: a card needing {1:3, 2:0, 4:2} has total
                // 5, lowers the closest values of ids 1 and 4 to at most 3 and 2, and feeds 3 and
                // 2 into the closest range.
                foreach (var eleId in reqs.Keys)
                {
                    var num = reqs[eleId];
                    if (num > 0)
                    {
                        ClosestReqElementsNums[eleId] = Mathf.Min(ClosestReqElementsNums[eleId], num);
                        MaxClosestReqElementNum = Mathf.Max(MaxClosestReqElementNum, num);
                        MinClosestReqElementNum = Mathf.Min(MinClosestReqElementNum, num);
                    }

                }
                MaxCardReqElementNum = Mathf.Max(MaxCardReqElementNum, reqsNum);
                MinCardReqElementNum = Mathf.Min(MinCardReqElementNum,reqsNum);
                AllFoodCards.Add(food);
            }

        }
         
    }
}
