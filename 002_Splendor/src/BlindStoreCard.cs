/*
 * A face-down store card for one level. Init0 reads the level and shows the matching level icon.
 * While ChangeCanClick has enabled it, a click dispatches CliClickBlindCard carrying only that
 * level. The card holds an inner FoodCard, which ChangeFoodCardInfo fills once card info is
 * supplied; GetFoodCard and ToStore forward to that inner card.
 */
using System;
using System.Collections.Generic;
using BaseUI;
using Configs;
using DG.Tweening;
using Managers;
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Util;
using Button = UnityEngine.UI.Button;
using Random = System.Random;

namespace Splendor
{
    public class BlindStoreCard : BoardCard
    {
        [SerializeField] private int lv;
        [SerializeField] private FoodCard foodCard;
        private bool canClick;
        [SerializeField] private List<GameObject> lvIcons;

        public override int CardType()
        {
            return (int)BoardCardType.BlindStoreCard;
        }

        public void ChangeCanClick(bool canClick)
        {
            this.canClick = canClick;
        }

        public override int GetLv()
        {
            return lv;
        }

        public override int GetIdx()
        {
            // Returns -1 rather than a board slot index, unlike FoodCard, which returns its
            // Food.Idx.
            return -1;
        }

        void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() =>
            {
                if (canClick)
                {
                    EventManager.GetInst().DispatchEvent(SplendorGameEvent.CliClickBlindCard, new (){
                        {"lv", lv}
                    });
                }

            });
        }

        public override void Init0(Dictionary<string, object> param)
        {
            lv = (int) param["lv"];
            // The level is 1-based: lv 1 shows lvIcons[0], so lv must lie between 1 and
            // lvIcons.Count.
            lvIcons[lv - 1].gameObject.SetActive(true);
            introPlayer.Initialization();
        }

        public void ChangeFoodCardInfo(FoodCardInfo foodCardInfo)
        {
            foodCard.Init(new Dictionary<string, object>
            {
                {"foodCardInfo", foodCardInfo}
            });
            // FoodCard.Init0 leaves the card at scale zero, so it is set back to one here to make
            // the inner card visible.
            foodCard.transform.localScale = Vector3.one;
        }

        public override FoodCard GetFoodCard()
        {
            return foodCard;
        }

        public override void ToStore(int idx)
        {
            foodCard.ToStore(idx);
        }

        protected override float NormalSize()
        {
            return 2f;
        }
    }
}
