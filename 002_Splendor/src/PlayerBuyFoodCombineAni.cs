/*
 * Chains the animations for a food purchase. The card move and the return of spent elements run
 * together as sub animations. After the card move the resource counts update, joined by a score
 * change when score is positive. After that, a refill card is created when fillCard is not null.
 */
using System.Collections.Generic;
using BaseUI;
using Managers;
using UnityEngine;

namespace Splendor
{
    public class PlayerBuyFoodCombineAni : CombineUIAnimation
    {
        public PlayerBuyFoodCombineAni(SplendorGameUI ui, Dictionary<int, int> returnEle, int playerId, bool isSelf, int lv, int idx,
             int foodStatus, Dictionary<int, int> eleNums, Dictionary<int, int> foodNums,
             int score, FoodCardInfo fillCard) : base(ui, UIPriority.Animation)
        {
            var returnEleAni = new FoodElementToStackAni(ui, returnEle, playerId, isSelf);
            var moveFoodAni = new MoveBoardFoodAni(ui, playerId, isSelf, lv, idx, foodStatus);

            var resChangeAni = new ResChangeAni(ui, playerId, isSelf, eleNums, foodNums);
            
            var resAndScoreAni = new CombineUIAnimation(ui, UIPriority.Animation);
            resAndScoreAni.AddSubAni(resChangeAni);
            // resAndScoreAni is linked before the score part is added. The link holds the same
            // object, so that later addition still plays.
            moveFoodAni.SetNextAni(resAndScoreAni);
            

            if (score > 0)
            {
                var changeScoreAni = new ChangeScoreAni(ui, playerId, isSelf, score);
                resAndScoreAni.AddSubAni(changeScoreAni);
            }

            if (fillCard != null)
            {
                var newFoodAni = new CreateNewFoodAni(ui, fillCard);
                resAndScoreAni.SetNextAni(newFoodAni);
            }

            AddSubAni(moveFoodAni);
            AddSubAni(returnEleAni);
        }
    }
}
