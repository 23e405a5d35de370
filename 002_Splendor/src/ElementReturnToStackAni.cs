/*
 * Moves a food element back into the stack for its element id, at the local position given as
 * toPos. When the move lands, the stack is re-sorted and the element's recorded target is cleared.
 */
using System.Collections.Generic;
using BaseUI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using Util;
namespace Splendor
{
    public class ElementReturnToStackAni : UIAnimation
    {

        public ElementReturnToStackAni(SplendorGameUI ui, Dictionary<string, object> param = null, UnityAction finishCallback = null) 
            : base("ElementReturnToStackAni", UIPriority.Animation, ui, false, param, finishCallback)
        {
        }
        public override void PlayAni0()
        {
            var ui = GetUi<SplendorGameUI>();
            var pos = (Vector2)Param["toPos"];
            var foodElement = (FoodElement) Param["foodElement"];
            var elementStack = ui.FoodElementStacks[foodElement.FoodElementId];
            foodElement.GetRectTransform().SetParent(ui.transform);
            foodElement.GetRectTransform().SetAsLastSibling();
            Debug.Log("foodElement " + foodElement.name +" back to "+pos);
            // CurrentPos holds the destination while the element is moving and is reset to null
            // when the tween completes.
            foodElement.CurrentPos = new Tuple2<float, float>(pos.x, pos.y);
            // The element count text is refreshed at the start of the move, not when the element
            // lands.
            ui.ChangeElementNumTxt();
            // The element is parented to the stack before tweening, so toPos is read as a position
            // local to the stack through DOLocalMove.
            foodElement.GetRectTransform().SetParent(elementStack.transform);
            foodElement.transform.DOLocalMove(pos, 1f).OnComplete(() =>
            {
                elementStack.SortElement();
                foodElement.CurrentPos = null;
                AniFinish();
            });
        }
    }
}
