/*
 * A food card on the board or in a player's store. Init0 fills it from FoodCardInfo and its
 * configs and builds one requirement item per required element. ChangeCanClick sets clickability
 * and a pulsing green border for buyable cards. A permitted click marks the card Selected and
 * dispatches CliClickFoodCard. PlaySelected runs an endless grow-and-shrink pulse that
 * CancelOperate stops, using sizes that depend on whether the card is in hand. ToStore moves the
 * card's info into the hand, which changes those sizes.
 */
using System.Collections.Generic;
using BaseUI;
using Configs;
using DG.Tweening;
using Managers;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Util;
using Button = UnityEngine.UI.Button;

namespace Splendor
{
    public class FoodCard : BoardCard
    {
        [SerializeField] private TMP_Text scoreTxt;
        [SerializeField] private GameObject requireContent;
        [SerializeField] private Image foodImg;
        [SerializeField] private TMP_Text idTxt;
        [SerializeField] private GameObject ScoreObj;
        [SerializeField] private Image bgBorder;

        [SerializeField] private Image elementColorImg_1;
        
        private bool canClick;

        public FoodCardInfo Food { get; set; }
        public FoodCardStatus FoodCardStatus;
        public FoodCardPos FoodCardPos;

        public override int GetIdx()
        {
            return Food.Idx;
        }

        public override int GetLv()
        {
            return Food.Lv;
        }

        public override void ResetStatus()
        {
            // Requirement items from the card's last use are removed one by one until none remain,
            // so Init0 does not add to them.
            while (requireContent.transform.childCount > 0)
            {
                GameObjectManager.DestroyGameObject(requireContent.transform.GetChild(0).gameObject);
            }
        }

        public override void Init0(Dictionary<string, object> param)
        {
            Food = (FoodCardInfo) param["foodCardInfo"];
            FoodConfig foodConfig = FoodConfig.findById(Food.CardId);
            FoodElementConfig foodElement = FoodElementConfig.findById(foodConfig.foodElement);
            idTxt.text = foodConfig.id.ToString();
            // The score badge is hidden when the card is worth zero points.
            ScoreObj.SetActive(foodConfig.score != 0);
            scoreTxt.text = foodConfig.score.ToString();
            foodImg.sprite = GameObjectManager.LoadSprite("splendor.ab", foodElement.frameImg);

            // The requirement string is pairs of "elementId,count" separated by ';', so "1,2;3,1"
            // creates two items: element 1 needing 2 and element 3 needing 1.
            foreach (var s in foodConfig.requireFoodElements.Split(';'))
            {
                string[] tmp = s.Split(',');
                UIManager.GetInst().CreateUIItem<RequireFoodItem>("splendor.ab", "RequireFoodItem", requireContent,
                    new Dictionary<string, object>()
                    {
                        {"foodElementId", int.Parse(tmp[0])},
                        {"num", int.Parse(tmp[1])}
                    }, true);
            }

            // The card starts at scale zero; BlindStoreCard.ChangeFoodCardInfo sets it back to one
            // after calling Init.
            transform.localScale = Vector3.zero;

            introPlayer.Initialization();
            // A pooled card is initialised again, so its listener is taken off before it is added.
            GetComponent<Button>().onClick.RemoveListener(OnClick);
            GetComponent<Button>().onClick.AddListener(OnClick);
            elementColorImg_1.color = GameUtil.HexToColor(foodElement.borderColor);
        }

        public override FoodCard GetFoodCard()
        {
            return this;
        }

        /// <summary>
        /// The border pulses only when the card is both clickable and buyable. Any other call stops
        /// the pulse and turns the border black.
        /// </summary>
        public void ChangeCanClick(bool canClick, bool canBuy = false)
        {
            if (canClick && canBuy)
            {
                // SetLoops(-1, Yoyo) repeats the green fade endlessly until DOKill in the other
                // branch or in DoDestroy.
                bgBorder.DOColor(Color.green, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
            }
            else
            {
                // Unity's null check on the Image is false once the border has been destroyed;
                // then only a warning is logged, but canClick is still updated.
                if (bgBorder)
                {
                    bgBorder.DOKill();
                    bgBorder.color = Color.black;
                }
                else
                {
                    Debug.LogWarning($"[FoodCard null] lv {Food.Lv}, idx {Food.Idx}, status {Food.Status}");
                }
            }
            this.canClick = canClick;
        }

        /// <summary>
        /// After this, GetIdx returns the store slot and the card counts as InHand, which picks the
        /// smaller sizes in PlaySelected and CancelOperate.
        /// </summary>
        public override void ToStore(int storeIdx)
        {
            Food.Status = FoodStatus.InHand;
            Food.SetIdx(storeIdx);
        }

        /// <summary>
        /// The endless border tween is killed and the colour reset so the card is not left glowing.
        /// </summary>
        public override void DoDestroy()
        {
            bgBorder.color = Color.black;
            bgBorder.DOKill();
        }

        public void OnClick()
        {
            LogUtil.Log($"[FoodCard] click {Food.Idx} {canClick}", LogModules.FoodCard);

            if (canClick)
            {
                AudioManager.GetInst().PlaySoundByPath("gameaudios.ab", "PickFood", gameObject);
                // The status is set before the event is dispatched, so listeners already see the
                // card as Selected.
                this.FoodCardStatus = Splendor.FoodCardStatus.Selected;
                EventManager.GetInst().DispatchEvent(SplendorGameEvent.CliClickFoodCard, new ()
                {
                    {"foodCard", this}
                });
            }
        }

        public void SetIntroDelay(float delay)
        {
            // Only the first feedback's delay changes; the intro player needs at least one
            // feedback.
            introPlayer.FeedbacksList[0].SetInitialDelay(delay);
        }

        /// <summary>
        /// Each tween's OnComplete calls this again with the flag reversed, so the card keeps
        /// pulsing until CancelOperate kills it. For an InHand card with normal size 1, it
        /// alternates between 0.8 and 0.7 every 0.5 s; on the board it alternates between 1.1 and
        /// 1.0.
        /// </summary>
        public void PlaySelected(bool bigger)
        {
            float bigSize = Food.Status == FoodStatus.InHand ? 0.8f : 1.1f;
            float smallSize = Food.Status == FoodStatus.InHand ? 0.7f : 1.0f;

            bigSize *= NormalSize();
            smallSize *= NormalSize();

            Transform target = transform;
            // When the card sits under a parent named "Front", the grandparent is scaled instead
            // of the card itself.
            if (transform.parent.name.Equals("Front"))
            {
                target = transform.parent.parent;
            }

            target.DOScale(bigger ? bigSize : smallSize, 0.5f).OnComplete(() =>
            {
                PlaySelected(!bigger);
            });

            // The card is moved to last among its siblings so it draws above them while selected.
            transform.SetAsLastSibling();
        }

        /// <summary>
        /// This picks the same target as PlaySelected so the right tween is killed. It then
        /// restores 0.5 scale for a card in hand and 1 otherwise.
        /// </summary>
        public override void CancelOperate()
        {
            Transform target = transform;
            if (transform.parent.name.Equals("Front"))
            {
                target = transform.parent.parent;
            }

            target.DOKill();
            if (Food.Status == FoodStatus.InHand)
            {
                target.localScale = new Vector3(0.5f, 0.5f, 1.0f);
            }
            else
            {
                target.localScale = Vector3.one;
            }
        }
    }
}
