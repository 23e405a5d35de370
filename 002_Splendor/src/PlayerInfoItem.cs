/*
 * Shows one opponent's name, avatar, score, resource counts, reserved-card markers and turn
 * countdown. Init0 creates six ResItems for element ids 1 to 6 and fills them from the
 * GamePlayerInfo. Later, ChangeElementNum and ChangeFoodNum overwrite only the ids present in
 * their dictionaries.
 */
using System.Collections.Generic;
using BaseUI;
using DG.Tweening;
using Managers;
using Nice.Proto;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Splendor
{
    public class PlayerInfoItem : UIItem
    {
        [SerializeField] private Image avatar;
        [SerializeField] private GameObject resContent;
        [SerializeField] private TMP_Text scoreTxt;
        [SerializeField] private TMP_Text nameTxt;
        /// <summary>
        /// Markers indexed by reserved-card position; ChangeStoreShow toggles one of them.
        /// </summary>
        [SerializeField] private List<GameObject> storeArea;
        [SerializeField] private Image timer;
        private Dictionary<int, ResItem> resDir = new Dictionary<int, ResItem>();
        
        public void ChangeStoreShow(int idx, bool isShow)
        {
            storeArea[idx].SetActive(isShow);
        }

        public TMP_Text GetScoreTxt()
        {
            return scoreTxt;
        }

        public void StartTimer(int time)
        {
            timer.fillAmount = 1f;
            // The image drains from full to empty over time seconds as a DOTween tween.
            timer.DOFillAmount(0f, time);
        }

        public void StopTimer()
        {
            // Killing the tween first keeps it from writing over the reset to 0.
            timer.DOKill();
            timer.fillAmount = 0f;
        }

        public ResItem GetElementResItem(int elementId)
        {
            return resDir[elementId];
        }
        
        public override void Init0(Dictionary<string, object> param)
        {
            var gamePlayerInfo = (GamePlayerInfo)param["playerInfo"];
            nameTxt.text = gamePlayerInfo.PlayerInfo.PlayerName;
            avatar.sprite = GameObjectManager.LoadSprite("avatar.ab", gamePlayerInfo.PlayerInfo.Avatar);
            // Ids run from 1 to 6 inclusive, so keys outside that range in later updates throw
            // KeyNotFoundException.
            for (var i = 1; i <= 6; i++)
            {
                var item = UIManager.GetInst().CreateUIItem<ResItem>("splendor.ab"
                    , "PlayerInfoResItem"
                    , resContent
                    , new Dictionary<string, object>
                        { { "foodElementId", i } }
                    , true);
                resDir[i] = item;
            }

            var eleNum = gamePlayerInfo.FoodElements;
            ChangeElementNum(eleNum);
            var foodNum = gamePlayerInfo.BuyFoodCards;
            ChangeFoodNum(foodNum);
            scoreTxt.text = gamePlayerInfo.Score.ToString();
            // Only the keys of StoreCards are used here; each key switches on the marker at that
            // index.
            foreach (var idx in gamePlayerInfo.StoreCards.Keys)
            {
                ChangeStoreShow(idx, true);
            }
        }

        public void ChangeElementNum(Dictionary<int, int> eleNums)
        {
            // A null dictionary means nothing changed, and an id missing from it keeps the count
            // already shown.
            if (eleNums == null) return;
            foreach (var ele in eleNums.Keys)
            {
                resDir[ele].SetElementNum(eleNums[ele]);
            }
        }

        public void ChangeFoodNum(Dictionary<int, int> foods)
        {
            if (foods == null) return;
            foreach (var food in foods.Keys)
            {
                resDir[food].SetFoodNum(foods[food]);
            }
        }
    }
}
