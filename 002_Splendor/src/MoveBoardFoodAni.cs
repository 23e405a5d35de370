/*
 * Animates a bought food card flying to its buyer and then being destroyed. Where the card comes
 * from depends on side and mode: live local play takes the card lifted into UIPayload["FoodCard"],
 * replay reads it from the store area or the board, and another player's card is taken from the
 * board. The board slot is set to null for any card that was not held in a store. The card shrinks
 * to half size while it moves for 0.5 s, and WaitSubAniFinish(0.5f, this) ends the animation on a
 * timer.
 */
using BaseUI;
using DG.Tweening;
using Managers;
using UnityEngine;

namespace Splendor
{
    public class MoveBoardFoodAni : UIAnimation
    {
        private int _playerId;
        private bool _isSelf;
        private int _lv;
        private int _idx;
        private int _foodStatus;
        

        public MoveBoardFoodAni(SplendorGameUI ui, int playerId, bool isSelf, int lv, int idx, int foodStatus) : base(
            ui)
        {
            _playerId = playerId;
            _isSelf = isSelf;
            _lv = lv;
            _idx = idx;
            _foodStatus = foodStatus;
        }
        

        public override void PlayAni0()
        {
            var ui = GetUi<SplendorGameUI>();
            FoodCard foodCard = null;
            Vector3 endPos;
            if (_isSelf)
            {
                if (ui.GameType != GameType.Replay)
                {
                    // 移除已经存储的食物卡
                    if (_foodStatus == FoodStatus.InHand)
                    {
                        ui.GetStoreArea().RemoveFood(_idx);
                    }

                    endPos = ui.GetMyResContent().transform.position;
                    foodCard = (FoodCard)ui.UIPayload["FoodCard"];
                    ui.UIPayload["FoodCard"] = null;
                    ui.GetOperateArea().ElementReturn(foodCard);
                }
                else
                {
                    // 如果是查看存储区的食物卡片时的动画表现
                    if (_foodStatus == FoodStatus.InHand)
                    {
                        foodCard = ui.GetStoreArea().GetCard(_idx);
                    }
                    else
                    {
                        foodCard = ui.FoodAreaDictionary[_lv][_idx];
                    }

                    endPos = ui.GetMyResContent().transform.position;
                }
            }
            else
            {
                // 购买的是存储区的食物卡 其他选手的食物卡动效

                if (_foodStatus == FoodStatus.InHand)
                {
                    // Another player's stored card has no object here, so nothing flies; only
                    // their store marker for slot _idx is turned off.
                    foodCard = null;
                    endPos = Vector3.zero;
                    ui.GetPlayerArea().GetPlayerInfoItem(_playerId).ChangeStoreShow(_idx, false);
                }
                else
                {
                    endPos = ui.GetPlayerArea().PlayerPos(_playerId);
                    foodCard = ui.FoodAreaDictionary[_lv][_idx];
                    if (foodCard == null)
                    {
                        // A missing board card is only logged; the slot is still cleared below,
                        // and no move plays.
                        Debug.Log(string.Format("[move food ani] {0}_{1} is null.", _lv, _idx));
                    }
                    else
                    {
                        foodCard.transform.SetParent(ui.transform);
                    }
                }
            }

            // A stored card's _idx is a store slot, not a board slot, so the board is left as it
            // is.
            if (_foodStatus != FoodStatus.InHand)
            {
                ui.ChangeFoodAreaDictionary(_lv, _idx, null);
            }

            if (foodCard != null)
            {
                foodCard.transform.DOScale(new Vector3(.5f, .5f, 1), 0.5f);
                foodCard.transform.DOMove(endPos, 0.5f)
                    .OnComplete(() => GameObjectManager.DestroyGameObject(foodCard));
            }
            ui.WaitSubAniFinish(0.5f, this);
        }
    }
}
