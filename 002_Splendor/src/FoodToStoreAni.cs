/*
 * Animates a food card going into a player's store. PlayAni0 picks one of three paths: the local
 * player in live play, the local player in replay, or another player. The card is either the board
 * card at level _lv, slot _idx, or, when _idx is -1, a blind card revealed as _blindCardId. Where
 * a trip to the middle applies, the card moves there over 0.5 s. A separate sequence then waits 1
 * s and flies it to its target over 0.5 s while it shrinks to half scale, and every path calls
 * AniFinish in that flight's OnComplete.
 */
using System.Collections.Generic;
using BaseUI;
using DG.Tweening;
using Managers;
using UnityEngine;

namespace Splendor
{
    public class FoodToStoreAni : UIAnimation
    {
        private bool _isSelf;
        private int _playerId;
        private int _lv;
        /// <summary>
        /// Slot index in the board row for level _lv; -1 means a blind draw from that level's deck.
        /// </summary>
        private int _idx;
        private int _storeIdx;
        /// <summary>
        /// Card id revealed on the blind card; used only when _idx is -1.
        /// </summary>
        private int _blindCardId;
        

        public FoodToStoreAni(SplendorGameUI ui, int idx, int lv, int playerId, bool isSelf, int storeIdx,
            int blindCardId) : base(ui)
        {
            _idx = idx;
            _lv = lv;
            _playerId = playerId;
            _isSelf = isSelf;
            _storeIdx = storeIdx;
            _blindCardId = blindCardId;
        }

        /// <summary>
        /// Replay path. No card is held in UIPayload, so the card is taken from the board or built
        /// from the blind deck here. ani carries the card to the middle. flyAni waits 1 s and then
        /// flies it to the store slot at half scale. flyAni is appended to ani, so the flight starts
        /// after the move to the middle.
        /// </summary>
        private void SelfStoreCardReplay()
        {
            var ui = GetUi<SplendorGameUI>();
            BoardCard foodCard = null;
            Sequence ani = DOTween.Sequence();
            Sequence flyAni = DOTween.Sequence();
            // In replay no blind card exists yet, so one is spawned in the operate area at the
            // level's deck card position and then given the real card id.
            if (_idx == -1)
            {
                var blindCard = UIManager.GetInst().CreateUIItem<BlindStoreCard>("splendor.ab", "BlindCard",
                    ui.GetOperateArea().gameObject, new Dictionary<string, object>()
                    {
                        { "lv", _lv },
                    });
                var deckCard = ui.GetBlindStoreCard(_lv);
                blindCard.transform.position = deckCard.transform.position;
                flyAni.AppendInterval(1);

                blindCard.ChangeFoodCardInfo(new FoodCardInfo()
                {
                    CardId = _blindCardId
                });
                // This 0.4 s scale to full size is started outside ani, so it runs at once,
                // alongside the move to the middle.
                blindCard.transform.DOScale(new Vector3(1, 1, 1), 0.4f);
                
                ani.Append(blindCard.transform.DOMove(ui.middle.transform.position,0.5f));
                foodCard = blindCard;
            }
            else
            {
                flyAni.AppendInterval(1);
                foodCard = ui.FoodAreaDictionary[_lv][_idx];
                // The reference is read before the slot is set to null, so the card object
                // survives while the board no longer lists it.
                ui.ChangeFoodAreaDictionary(_lv, _idx, null);
                foodCard.transform.DOScale(new Vector3(1, 1, 1), 0.4f);
                ani.Append(foodCard.transform.DOMove(ui.middle.transform.position, 0.5f));
            }
            
            // Moving the card under the UI root lets it cross areas; SetParent keeps its world
            // position, so it does not jump.
            foodCard.transform.SetParent(ui.transform);
            var storeTarget = (Vector2)ui.GetStoreArea().TransByIdx(_storeIdx, foodCard.GetFoodCard()).transform.position;
            flyAni.Append(foodCard.transform.DOMove(storeTarget, 0.5f).OnComplete(() =>
            {
                foodCard.transform.SetParent(ui.GetStoreArea().transform);
                AniFinish();
            }));
            flyAni.Join(foodCard.transform.DOScale(new Vector2(0.5f, 0.5f), 0.5f));
            // Timeline: 0.5 s to the middle, then flyAni's 1 s wait, then the 0.5 s flight and
            // shrink, 2 s in all.
            ani.Append(flyAni);
        }

        private void SelfStoreCard()
        {
            var ui = GetUi<SplendorGameUI>();
            var foodCard = (BoardCard)ui.UIPayload["FoodCard"];
            Sequence ani = DOTween.Sequence();
            // Stops tweens still running on the lifted card so they do not fight the moves below.
            foodCard.transform.DOKill();
            (foodCard.GetRectTransform()).SetParent(Ui.transform);
            foodCard.GetRectTransform().SetAsLastSibling();
            Sequence flyAni = DOTween.Sequence();
            // UIPayload must then hold a BlindStoreCard, since it is cast. Only the blind case
            // pauses and visits the middle; a board card flies straight to the store.
            if (_idx == -1)
            {
                flyAni.AppendInterval(1);
                var blindStoreCard = (BlindStoreCard)foodCard;
                blindStoreCard.ChangeFoodCardInfo(new FoodCardInfo()
                {
                    CardId = _blindCardId
                });
                blindStoreCard.transform.DOScale(new Vector3(1, 1, 1), 0.4f);
                ani.Append(blindStoreCard.transform.DOMove(ui.middle.transform.position,0.5f));
            }
            else
            {
                ui.ChangeFoodAreaDictionary(_lv, _idx, null);
            }
            // Clearing the payload leaves no stale card for the next pick.
            ui.UIPayload["FoodCard"] = null;
            ui.GetOperateArea().ElementReturn(foodCard);
            ui.PlaySelfConfirmAni();
            foodCard.ToStore(_storeIdx);
            var storeTarget = (Vector2)ui.GetStoreArea().TransByIdx(_storeIdx, foodCard.GetFoodCard()).transform.position;
            flyAni.Append(foodCard.transform.DOMove(storeTarget, 0.5f).OnComplete(() =>
            {
                foodCard.transform.SetParent(ui.GetStoreArea().transform);
                AniFinish();
            }));
            flyAni.Join(foodCard.transform.DOScale(new Vector2(0.5f, 0.5f), 0.5f));
            ani.Append(flyAni);
            ani.Play();
        }

        /// <summary>
        /// Another player's store is shown only as a marker, so the card flies to that player's
        /// area position and is destroyed after the flight. A blind card flies straight from the
        /// deck with no pause.
        /// </summary>
        private void OtherStoreCard()
        {
            var ui = GetUi<SplendorGameUI>();
            BoardCard foodCard = null;
            Sequence ani = DOTween.Sequence();
            Sequence flyAni = DOTween.Sequence();
            if (_idx == -1)
            {
                // 盲抽
                foodCard = UIManager.GetInst().CreateUIItem<BlindStoreCard>("splendor.ab", "BlindCard",
                    ui.GetOperateArea().gameObject, new Dictionary<string, object>()
                    {
                        { "lv", _lv },
                    });
                var deckCard = ui.GetBlindStoreCard(_lv);
                foodCard.transform.position = deckCard.transform.position;
            }
            else
            {
                flyAni.AppendInterval(1);
                foodCard = ui.FoodAreaDictionary[_lv][_idx];
                ui.ChangeFoodAreaDictionary(_lv, _idx, null);
                foodCard.transform.DOScale(new Vector3(1, 1, 1), 0.4f);
                ani.Append(foodCard.transform.DOMove(ui.middle.transform.position, 0.5f));
            }
            
            foodCard.transform.SetParent(ui.transform);
            var storeTarget = (Vector2)ui.GetPlayerArea().PlayerPos(_playerId);
            flyAni.Append(foodCard.transform.DOMove(storeTarget, 0.5f).OnComplete(()=>
            {
                foodCard.transform.SetParent(ui.GetStoreArea().transform);
                AniFinish();
            }));
            flyAni.Join(foodCard.transform.DOScale(new Vector2(0.5f, 0.5f), 0.5f));
            ani.Append(flyAni);
            ani.AppendCallback(() =>
            {
                GameObjectManager.DestroyGameObject(foodCard);
            });
            // This runs as soon as PlayAni0 is called, so the player's store marker appears before
            // the card arrives.
            ui.GetPlayerArea().GetPlayerInfoItem(_playerId).ChangeStoreShow(_storeIdx, true);
        }

        public override void PlayAni0()
        {
            if (_isSelf)
            {
                if (GetUi<SplendorGameUI>().GameType != GameType.Replay)
                {
                    SelfStoreCard();
                }
                else
                {
                    SelfStoreCardReplay();
                }
            }
            else
            {
                OtherStoreCard();
            }
        }
    }
}
