/*
 * Animates one element token returning from a player to its stack. The token starts at the local
 * player's resource area or at the given player's position in the player area. It is added to the
 * stack's list at once, and its move to the top takes 0.5 s.
 */
using BaseUI;
using UnityEngine;
using Configs;
using UnityEngine.Events;
using Util;
using Managers;
using DG.Tweening;

namespace Splendor
{
    public class SvrElementReturnToStackAni: UIAnimation
    {
        private bool _isSelf;
        private int _playerId;
        private int _foodElementId;

        /// <summary>
        /// isSelf chooses whether the token starts from the local player's resource area or from
        /// playerId's place in the player area.
        /// </summary>
        public SvrElementReturnToStackAni(bool isSelf, int playerId, int foodElementId, SplendorGameUI ui): 
            base("SvrElementReturnToStackAni", UIPriority.Animation, ui)
        {
            this._isSelf = isSelf;
            this._playerId = playerId;
            this._foodElementId = foodElementId;

        }

        public override void PlayAni0()
        {
            SplendorGameUI ui = this.GetUi<SplendorGameUI>();
            Vector3 myFoodReturnPos = Vector3.zero;
            if (_isSelf){
                myFoodReturnPos = ui.GetMyResContent().transform.position;
            }
            else{
                myFoodReturnPos = ui.GetPlayerArea().PlayerPos(_playerId);
            }

            UIManager uiManager = UIManager.GetInst();
            
            FoodElement foodElement = uiManager.CreateUIItem<FoodElement>("splendor.ab", 
                "FoodElement", ui.gameObject, new (){
                {"foodElementId", this._foodElementId}
            }, true);
            // The new token takes the stack's own size so it matches the tokens already there.
            FoodElementStack foodStack = ui.FoodElementStacks[_foodElementId];
            Vector2 size = foodStack.GetRectTransform().sizeDelta;
            foodElement.name = "FoodElement_" + _foodElementId + '_' + 0;
            foodElement.transform.position = myFoodReturnPos;
            foodElement.ChangeSize(size.x, size.y);
            // The top is read before Push, so the target is one spacing above the current top. A
            // stack whose top is at y 20 sends the token to (0, 30).
            Vector2 topPos = foodStack.TopPos();
            LogUtil.Log($"topPos {topPos}", LogModules.FoodElement);
            // CurrentPos holds the target while the token moves. Another return started mid-flight
            // then stacks on this target and not on the token's position mid-flight.
            foodElement.CurrentPos = new Tuple2<float, float>(topPos.x, topPos.y);
            foodStack.Push(foodElement);
            // SetParent keeps the world position by default, so the token stays at its start point
            // and then moves in the stack's local space.
            foodElement.transform.SetParent(foodStack.transform);
            foodElement.transform.SetAsLastSibling();
            foodElement.transform.DOKill();
            foodElement.transform.DOLocalMove(topPos, 0.5f)
                .OnComplete(()=>{
                LogUtil.Log($"finish Pos {foodElement.transform.localPosition}", LogModules.FoodElement);
                // After arrival, sibling order is made to match the stack order and CurrentPos is
                // cleared, so later reads use the real local position.
                foodStack.SortElement();
                foodElement.CurrentPos = null;
            });
        }
    }
}
