/*
 * Brings the current food card from the payload into the operate area. It cancels the card's
 * operation, lifts it to the UI root, and hides the food operate panel. The card then shrinks to
 * half size while moving to the operate area's next element position, and is parented to that area
 * when the move ends.
 */
using System.Collections.Generic;
using BaseUI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace Splendor
{
    public class CurrentFoodMoveToOperAni : UIAnimation
    {

        public CurrentFoodMoveToOperAni(SplendorGameUI ui, Dictionary<string, object> param = null, UnityAction finishCallback = null) 
            : base("CurrentFoodMoveToOperAni", UIPriority.Animation, ui, false, param, finishCallback)
        {
        }
        public override void PlayAni0()
        {
            var ui = GetUi<SplendorGameUI>();
            var foodCard = (BoardCard)ui.UIPayload["FoodCard"];
            foodCard.CancelOperate();
            foodCard.GetRectTransform().SetParent(ui.transform);
            foodCard.GetRectTransform().SetAsLastSibling();
            // The target is computed while the card is still under the UI root, from the operate
            // area's position for a new element.
            var pos = (Vector2)ui.GetOperateArea().NewElementPos(foodCard);
            ui.GetOperateArea().HideFoodOperArea();
            // Scale and move both take one second so they end together. Only the move's completion
            // finishes the animation.
            foodCard.transform.DOScale(new Vector3(0.5f, 0.5f, 1f), 1f);
            foodCard.transform.DOMove(pos, 1f).OnComplete(() =>
            {
                foodCard.GetRectTransform().SetParent(ui.GetOperateArea().transform);
                foodCard.GetRectTransform().SetAsLastSibling();
                AniFinish();
            });
        }
    }
}
