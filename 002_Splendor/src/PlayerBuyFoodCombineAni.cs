using System.Collections.Generic;
using BaseUI;
using Managers;
using UnityEngine;

namespace Splendor
{
    /// <summary>
    /// The token return and the card move start together. After the card move, the resource counts
    /// and the score change play together. A new card is then dealt if fillCard is given.
    /// </summary>
    public class PlayerBuyFoodCombineAni : CombineUIAnimation
    {
        public PlayerBuyFoodCombineAni(SplendorGameUI ui, Dictionary<int, int> returnEle, int playerId, bool isSelf, int lv, int idx,
             int foodStatus, Dictionary<int, int> eleNums, Dictionary<int, int> foodNums,
             int score, FoodCardInfo fillCard) : base(ui, UIPriority.Animation)
        {
            var time1Ani = new FoodElementToStackAni(ui, returnEle, playerId, isSelf);
            var time3Ani = new MoveBoardFoodAni(ui, playerId, isSelf, lv, idx, foodStatus);

            var resChangeAni = new ResChangeAni(ui, playerId, isSelf, eleNums, foodNums);
            
            var time4 = new CombineUIAnimation(ui, UIPriority.Animation);
            time4.AddSubAni(resChangeAni);
            time3Ani.SetNextAni(time4);
            

            // A score of zero or less adds no score animation.
            if (score > 0)
            {
                var time7ang = new ChangeScoreAni(ui, playerId, isSelf, score);
                time4.AddSubAni(time7ang);
            }

            if (fillCard != null)
            {
                var time6Ani = new CreateNewFoodAni(ui, fillCard);
                time4.SetNextAni(time6Ani);
            }

            AddSubAni(time3Ani);
            AddSubAni(time1Ani);
        }
    }
}
