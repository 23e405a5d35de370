/*
 * Flies the food element passed in Param as foodElement to the operate area's next element
 * position over one second. When it lands, the element is parented to the operate area as the last
 * sibling and the animation finishes.
 */
using System.Collections.Generic;
using BaseUI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
namespace Splendor
{
    public class ElementMoveToOperateAreaAni : UIAnimation
    {

        public ElementMoveToOperateAreaAni(SplendorGameUI ui, Dictionary<string, object> param = null, UnityAction finishCallback = null) 
            : base("ElementMoveToOperateAreaAni", UIPriority.Animation, ui, false, param, finishCallback)
        {
        }
        public override void PlayAni0()
        {
            var ui = GetUi<SplendorGameUI>();
            var foodElement = (FoodElement) Param["foodElement"];
            // While in flight the element sits under the UI root as the last sibling, so it draws
            // above the stacks and panels.
            foodElement.GetRectTransform().SetParent(ui.transform);
            foodElement.GetRectTransform().SetAsLastSibling();
            // The target is a world position, which matches the DOMove below.
            var pos = (Vector2)ui.GetOperateArea().NewElementPos(foodElement);
            foodElement.transform.DOMove(pos, 1f).OnComplete(() =>
            {
                foodElement.GetRectTransform().SetParent(ui.GetOperateArea().transform);
                foodElement.GetRectTransform().SetAsLastSibling();
                AniFinish();
            });
        }
    }
}
