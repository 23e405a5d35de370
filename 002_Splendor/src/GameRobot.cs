/*
 * Scores a food card for a robot as the sum of three parts: a weighted card-score term, an element
 * term from the base class, and a cost term. The cost term grows as the remaining cost shrinks and
 * as the elements held cover it.
 */
using System.Collections.Generic;
using Configs;

namespace Splendor
{
    public class GameRobot : Robot
    {
        //计算食物得分
        protected override float CalcFoodScore(FoodCardInfo foodCard, RobotAnalyze gameAnalyze) {
            FoodConfig foodConfig = Configs.FoodConfig.findById(foodCard.CardId);
            // The card score is scaled by MinScore/MaxScore from the analysis, with MaxScore
            // floored at 1: score 3, MinScore 2 and MaxScore 8 give 0.75 times ScoreWeight.
            float scoreScore = foodConfig.score * (gameAnalyze.MinScore * 1f / UnityEngine.Mathf.Max(1, gameAnalyze.MaxScore)) * RobotConfig.ScoreWeight;
            float elementScore = CalcElementScore(foodConfig.foodElement, gameAnalyze);
            //需求元素数量比例差距
            int requireEleNum = 0;

            Dictionary<int, int> reqEleNums = foodCard.RequireElements(playerInfo.BuyFoodCards);

            int ownEleNum = 0;
            foreach (var reqType in reqEleNums.Keys)
            {
                requireEleNum += reqEleNums[reqType];
                ownEleNum += playerInfo.FoodElementNum(reqType);
            }

            // Held counts are not capped, so rateScore can exceed 1: needs {1:2, 3:1} with 4 and 0
            // held give 4/3, and no remaining cost gives 1.
            float rateScore = requireEleNum == 0 ? 1 : ownEleNum * 1f / requireEleNum;
            
            //需求元素数量相对卡牌需要的元素数量最大差距的比值
            float costScore = RobotConfig.CostWeight;
            // The cost term shrinks as the remaining cost grows and is weighted by rateScore; when
            // every card costs the same, the divisor is 1.
            costScore *= (1 - requireEleNum * 1f / UnityEngine.Mathf.Max(1, gameAnalyze.MaxCardReqElementNum - gameAnalyze.MinCardReqElementNum)) * rateScore;
            Log($"foodCard {foodCard.CardId} scoreScore {scoreScore} elementScore {elementScore} costScore {costScore}");
            return scoreScore + elementScore + costScore;
        }

    }
}
