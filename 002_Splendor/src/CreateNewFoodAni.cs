/*
 * Builds a food card from its FoodCardInfo inside the board slot chosen by the card's level and
 * index. It registers the card in the UI's food area, plays the card's intro, and starts a short
 * scale tween after a delay.
 */
using BaseUI;
using DG.Tweening;
using Managers;
using UnityEngine;
namespace Splendor
{
    public class CreateNewFoodAni : UIAnimation
    {
        private FoodCardInfo _foodCardInfo;
        public CreateNewFoodAni(SplendorGameUI ui, FoodCardInfo foodCardInfo) 
            : base("CreateNewFoodAni", UIPriority.Animation, ui, true)
        {
            _foodCardInfo = foodCardInfo;
        }
        public override void PlayAni0()
        {
            var lv = _foodCardInfo.Lv;
            var idx = _foodCardInfo.Idx;
            var ui = GetUi<SplendorGameUI>();
            // Level selects the row of slots and index selects the slot within it. For example, Lv
            // 1 and Idx 2 fill FoodSlotDictionary[1][2].
            var slot = ui.FoodSlotDictionary[lv][idx];
            var foodCard = UIManager.GetInst().CreateUIItem<FoodCard>("splendor.ab", "FoodCard", slot, new()
            {
                {"foodCardInfo", _foodCardInfo}
            });
            foodCard.name = "FoodCard_" + lv + "_" + idx;
            Debug.Log(" foodCard " + foodCard.name + " fill to " + slot.name);
            ui.ChangeFoodAreaDictionary(lv, idx, foodCard);
            foodCard.PlayIntro();
            var seq = DOTween.Sequence();
            // The 0.1-second scale to full size starts only after a one-second delay.
            seq.SetDelay(1f);
            seq.Append(foodCard.transform.DOScale(Vector3.one, 0.1f));
            seq.Play();
            // Completion goes through the UI's WaitSubAniFinish with 0.2 and this animation,
            // instead of a direct AniFinish call.
            ui.WaitSubAniFinish(0.2f, this);
        }
    }
}
