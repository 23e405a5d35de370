/*
 * Flies returned food elements from a player's resource area into the shared element stacks. For
 * each element id it creates as many new FoodElement items as the count says. Each item starts at
 * the local resource content or at the other player's position, takes the stack's size, is pushed
 * onto the stack and tweens to the stack top with a staggered delay. The UI waits long enough for
 * the last tween before the step finishes.
 */
using System.Collections.Generic;
using BaseUI;
using DG.Tweening;
using Managers;
using UnityEngine;
using Util;
namespace Splendor
{
    public class FoodElementToStackAni : UIAnimation
    {
        /// <summary>
        /// Maps each element id to how many elements of that id are returned. A count of zero
        /// creates nothing for that id.
        /// </summary>
        private Dictionary<int, int> _foodElements;
        private int _playerId;
        private bool _isSelf;
        public FoodElementToStackAni(SplendorGameUI ui, Dictionary<int, int> returnEle, 
            int playerId, bool isSelf) 
            : base(ui, UIPriority.Animation, true)
        {
            _foodElements = returnEle;
            _playerId = playerId;
            _isSelf = isSelf;
        }
        public override void PlayAni0()
        {
            var ui = GetUi<SplendorGameUI>();
            Vector3 pos;
            var delay = 0f;
            if (_isSelf)
            {
                pos = ui.GetMyResContent().transform.position;
            } else
            {
                pos = ui.GetPlayerArea().PlayerPos(_playerId);
            }

            foreach (var elementId in _foodElements.Keys)
            {
                for (var i = 0;i<_foodElements[elementId];++i)
                {
                    var elementStack = ui.FoodElementStacks[elementId];
                    var foodElement = UIManager.GetInst().CreateUIItem<FoodElement>(
                        "splendor.ab", "FoodElement", ui.gameObject, new()
                        {
                            {"foodElementId", elementId}
                        }
                    );
                    var size = elementStack.GetRectTransform().sizeDelta;
                    foodElement.transform.SetAsLastSibling();
                    // The name uses the stack's count read before the push, so successive items in
                    // one stack get increasing suffixes.
                    foodElement.name = "FoodElement_" + elementId +"_"+ elementStack.Elements.Count;
                    foodElement.transform.position = pos;
                    
                    foodElement.ChangeSize(size.x, size.y);
                    // The delay grows by 0.1 seconds per element across all ids, so three elements
                    // start moving at 0.1, 0.2 and 0.3 seconds.
                    delay+=0.1f;

                    // The top position is read before Push, so each element aims at the place it
                    // will occupy. CurrentPos keeps that target until the tween lands.
                    var newPos = elementStack.TopPos();
                    foodElement.CurrentPos = new Tuple2<float, float>(newPos.x, newPos.y);

                    elementStack.Push(foodElement);
                    LogUtil.Log($"topPos {newPos}", "FoodElement");
                    foodElement.transform.SetParent(elementStack.transform);
                    // DOKill stops any tween already on this transform before the new move starts.
                    foodElement.transform.DOKill();
                    foodElement.transform.DOLocalMove(newPos, 0.5f)
                        .SetDelay((delay))
                        .OnComplete(() =>
                        {
                            LogUtil.Log($"finish pos {foodElement.transform.localPosition}", "FoodElement");
                            elementStack.SortElement();
                            foodElement.CurrentPos = null;
                        });
                }
            }
            // The wait covers the last element's delay plus its 0.5-second move. For example,
            // three elements give 0.3 + 0.5 = 0.8 seconds.
            ui.WaitSubAniFinish(0.5f+delay, this);
        }
    }
}
