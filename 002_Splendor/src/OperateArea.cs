/*
 * Holds the operation panel. Its buttons only dispatch click events through EventManager. It also
 * tracks which of the elePos anchor points are taken by elements or cards moved into the panel.
 * FoodElements runs parallel to elePos, with null marking a free anchor: NewElementPos claims the
 * first free anchor and ElementReturn frees it again. Init0 must run before the slot methods,
 * because it sizes FoodElements to elePos.Count.
 */
using System.Collections.Generic;
using DG.Tweening;
using Nice.Proto;
using Util;
using BaseUI;
using Managers;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Configs;

namespace Splendor
{
    public class OperateArea : UIItem
    {
        /// <summary>
        /// Anchor objects whose world positions NewElementPos hands out; index i pairs with
        /// FoodElements[i].
        /// </summary>
        [SerializeField] private List<GameObject> elePos; 
        [SerializeField] private Button confirmBtn;
        [SerializeField] private Button cancelBtn;
        [SerializeField] private GameObject foodOperArea;
        [SerializeField] private BaseBtn storeBtn;
        [SerializeField] private BaseBtn buyBtn;
        [SerializeField] private BaseBtn replayNextBtn;
        [SerializeField] private GameObject Game;
        [SerializeField] private GameObject Replay;
        /// <summary>
        /// Occupant of each anchor, compared by reference; null means the anchor is free.
        /// </summary>
        private List<object> FoodElements { get; set; } = new();

        public override void Init0(Dictionary<string, object> param)
        {
            int gameType = (int)param["gameType"];
            // Exactly one of the two panels is shown, chosen by whether the game is a replay.
            Game.SetActive(gameType != GameType.Replay);
            Replay.SetActive(gameType == GameType.Replay);
            confirmBtn.onClick.AddListener(() =>
            {
                EventManager.GetInst().DispatchEvent(SplendorGameEvent.CliClickConfirmOper);
            });
            cancelBtn.onClick.AddListener(() =>
            {
                EventManager.GetInst().DispatchEvent(SplendorGameEvent.CliClickCancelOper);
            });
            storeBtn.AddClickListener(() => {
                EventManager.GetInst().DispatchEvent(SplendorGameEvent.CliClickStoreOper);
                });
            buyBtn.AddClickListener(() =>
            {
                EventManager.GetInst().DispatchEvent(SplendorGameEvent.CliClickBuyOper);
            });
            replayNextBtn.AddClickListener(() =>
            {
                EventManager.GetInst().DispatchEvent(SplendorGameEvent.CliClickReplayNext);
            });
            // Adds one null per anchor, so with three anchors the list starts as [null, null,
            // null].
            for (var i = 0; i < elePos.Count; i++)
            {
                FoodElements.Add(null);
            }

            confirmBtn.gameObject.SetActive(false);
            foodOperArea.gameObject.SetActive(false);
        }

        public void SetCanConfirm(bool canConfirm)
        {
            confirmBtn.gameObject.SetActive(canConfirm);
        }

        public void SetCanCancel(bool canCancel)
        {
            cancelBtn.gameObject.SetActive(canCancel);
        }

        /// <summary>
        /// Returns the lowest free index, or -1 when every anchor is taken.
        /// </summary>
        private int EmptyPos()
        {
            for (var i = 0; i < FoodElements.Count; i++)
            {
                if (FoodElements[i] == null) return i;
            }
        
            return -1;
        }
    
        public void ElementReturn(object element)
        {
            for (var i = 0; i < FoodElements.Count; i++)
            {
                // The loop does not stop at the first match, so an object recorded in several
                // slots is cleared from all of them.
                if (FoodElements[i] == element) FoodElements[i] = null;
            }
        }

        /// <summary>
        /// Expects a free anchor. With slots [a, null, b] the object goes into index 1, and that
        /// anchor's world position is returned.
        /// </summary>
        public Vector3 NewElementPos(object obj)
        {
            var emptyPos = EmptyPos();
            FoodElements[emptyPos] = obj;
            return elePos[emptyPos].transform.position;
        }

        public void ShowFoodOperArea(bool canStore, bool canBuy)
        {
            foodOperArea.gameObject.SetActive(true);
            // Each button is shown either highlighted or disabled, never hidden.
            storeBtn.ChangeStatus(canStore ? BtnStatus.Highlight : BtnStatus.Disable);
            buyBtn.ChangeStatus(canBuy ? BtnStatus.Highlight : BtnStatus.Disable);
        }

        public void HideFoodOperArea()
        {
            foodOperArea.gameObject.SetActive(false);
        }
    }
}
