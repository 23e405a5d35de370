/*
 * Cancels the current food card's operation and passes the card to the operate area's
 * ElementReturn. It then moves the card over one second to the world position given as toPos and,
 * on arrival, parents it to the store area as the last sibling before finishing.
 */
using System.Collections.Generic;
using BaseUI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
namespace Splendor
{
    public class CurrentFoodBackToStoreAni : UIAnimation
    {

        public CurrentFoodBackToStoreAni(SplendorGameUI ui, Dictionary<string, object> param = null, UnityAction finishCallback = null) 
            : base("CurrentFoodBackToStoreAni", UIPriority.Animation, ui, false, param, finishCallback)
        {
        }
        public override void PlayAni0()
        {
            var ui = GetUi<SplendorGameUI>();
            var foodCard = (FoodCard)ui.UIPayload["FoodCard"];
            foodCard.CancelOperate();
            // toPos must be stored in Param as a Vector2. It is treated as a world position
            // because DOMove is used.
            var pos = (Vector2)Param["toPos"];
            ui.GetOperateArea().ElementReturn(foodCard);

            foodCard.transform.DOMove(pos, 1f).OnComplete(() =>
            {
                foodCard.GetRectTransform().SetParent(ui.GetStoreArea().transform);
                foodCard.GetRectTransform().SetAsLastSibling();
                AniFinish();
            });
        }
    }
}
