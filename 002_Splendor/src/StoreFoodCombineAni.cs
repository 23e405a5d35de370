/*
 * Chains the animations for storing a food card. The card's move to the store and the pick of
 * elements run together as sub animations, with priority 2 passed to the base. After the pick the
 * resource counts update, and after that a new board card is created when foodCardInfo is not
 * null.
 */
using System.Collections.Generic;
using BaseUI;
using DG.Tweening;
using Managers;
using UnityEngine;

namespace Splendor
{
    public class StoreFoodCombineAni : CombineUIAnimation
    {
        public StoreFoodCombineAni(SplendorGameUI ui, int idx, int lv, int playerId, bool isSelf, int storeIdx,
             List<int> foodElementIds,
            Dictionary<int, int> eleNums, Dictionary<int, int> foodNums, FoodCardInfo foodCardInfo, int blindCardId) : base(ui,2)
        {
            var foodCardToStoreAni = new FoodToStoreAni(ui, idx, lv, playerId, isSelf, storeIdx, blindCardId);
            var pickElementAni = new PickElementAni(ui, isSelf, foodElementIds, playerId);
            AddSubAni(foodCardToStoreAni);
            AddSubAni(pickElementAni);
            var resChangeAni = new ResChangeAni(ui, playerId, isSelf, eleNums, foodNums);
            pickElementAni.SetNextAni(resChangeAni);
            if (foodCardInfo != null)
            {
                var moveNewFoodAni = new CreateNewFoodAni(ui, foodCardInfo);
                resChangeAni.SetNextAni(moveNewFoodAni);
            }
        }
    }
}
