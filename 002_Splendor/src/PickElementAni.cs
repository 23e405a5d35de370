/*
 * Moves the food elements a player takes to that player, each one starting 0.1 s after the one
 * before. Live local play uses the elements already lifted into UIPayload["FoodElements"]. Replay
 * and other players pop one element per id from the matching FoodElementStacks entry. Each element
 * is moved under the UI root, drawn on top, moved for 0.5 s and then destroyed.
 */
using System.Collections.Generic;
using BaseUI;
using DG.Tweening;
using Managers;
using UnityEngine;

namespace Splendor
{
    public class PickElementAni : UIAnimation
    {
        private int _playerId;
        private bool _isSelf;
        private List<int> _foodElementIds;

        public PickElementAni(SplendorGameUI ui, bool isSelf, List<int> foodElementIds, int playerId) 
            : base(ui)
        {
            _isSelf = isSelf;
            _foodElementIds = foodElementIds;
            _playerId = playerId;
        }

        public override void PlayAni0()
        {
            var ui = GetUi<SplendorGameUI>();
            var delayTime = 0.0f;
            Vector3 endPos;
            if (_isSelf)
            {
                endPos = ui.GetMyResContent().transform.position;
            }
            else
            {
                endPos = ui.GetPlayerArea().PlayerPos(_playerId);
            }
            List<FoodElement> elements;
            if (_isSelf && ui.GameType != GameType.Replay)
            {
                var tempList = (List<FoodElement>)ui.UIPayload["FoodElements"];
                // The copy is taken before the shared payload list is cleared, so the elements
                // stay reachable here while the payload is emptied.
                elements = new List<FoodElement>(tempList);
                tempList.Clear();
                foreach (var element in elements)
                {
                    ui.GetOperateArea().ElementReturn(element);
                }
            }
            else
            {
                elements = new List<FoodElement>();
                foreach (var elementId in _foodElementIds)
                {
                    var ele = ui.FoodElementStacks[elementId].Pop();
                    elements.Add(ele);   
                }
            }
            foreach (var foodElement in elements)
            {
                _ = ui.FoodElementStacks[foodElement.FoodElementId];
                ElementMove(foodElement, delayTime, endPos);
                delayTime += 0.1f;
            }
            
            // Example: three elements start at 0, 0.1 and 0.2 s, and delayTime ends at 0.3, so the
            // wait is 0.8 s while the last move ends at 0.7 s.
            Ui.WaitSubAniFinish(0.5f+delayTime, this);
        }

        void ElementMove(FoodElement foodElement, float delay, Vector2 toPos)
        {
            foodElement.GetRectTransform().SetParent(Ui.transform);
            foodElement.GetRectTransform().SetAsLastSibling();
            foodElement.transform.DOMove(toPos, 0.5f).SetDelay(delay).OnComplete(() =>
            {
                foodElement.DOKill();
                GameObjectManager.DestroyGameObject(foodElement);
            });
        }
    }
}
