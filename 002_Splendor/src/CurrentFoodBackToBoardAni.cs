/*
 * Returns the card held in the UI payload under FoodCard. A real food card flies back to its board
 * slot over one second while scaling to full size, and is reparented to that slot when it lands.
 * Any other board card is destroyed. Both paths end the animation.
 */
using System.Collections.Generic;
using BaseUI;
using DG.Tweening;
using Managers;
using UnityEngine;
using UnityEngine.Events;
namespace Splendor
{
    public class CurrentFoodBackToBoardAni : UIAnimation
    {

        public CurrentFoodBackToBoardAni(SplendorGameUI ui, Dictionary<string, object> param = null, UnityAction finishCallback = null) 
            : base("CurrentFoodBackToBoardAni", UIPriority.Animation, ui, false, param, finishCallback)
        {
        }
        public override void PlayAni0()
        {
            var ui = GetUi<SplendorGameUI>();
            var foodCard = (BoardCard)ui.UIPayload["FoodCard"];
            // Only a FoodCard is sent back to a slot, found by its level and index. Every other
            // BoardCard kind is destroyed instead.
            if (foodCard is FoodCard)
            {
                // The card is moved under the UI root and made the last sibling so it draws above
                // the other panels while it travels.
                foodCard.GetRectTransform().SetParent(ui.transform);
                foodCard.GetRectTransform().SetAsLastSibling();
                var slot = ui.FoodSlotDictionary[foodCard.GetLv()][foodCard.GetIdx()];
                var pos = (Vector2)slot.transform.position;
                foodCard.transform.DOScale(new Vector3(1f,1f,1f), 1f);
                foodCard.transform.DOMove(pos, 1f).OnComplete(() =>
                {
                    // The card joins the slot only after the move completes, so its parent changes
                    // only once it has arrived.
                    foodCard.GetRectTransform().SetParent(slot.transform);
                    foodCard.GetRectTransform().SetAsLastSibling();
                    AniFinish();
                });
            }
            else
            {
                GameObjectManager.DestroyGameObject(foodCard.gameObject);
                AniFinish();
            }
        }
    }
}
