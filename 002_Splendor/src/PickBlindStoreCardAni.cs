/*
 * Spawns a blind card of level _lv in the operate area, at the position that NewElementPos
 * returns, and plays its intro. The card is left in UIPayload["FoodCard"], where FoodToStoreAni
 * later reads it and casts it to BlindStoreCard when storing a blind draw.
 */
using System.Collections.Generic;
using BaseUI;
using DG.Tweening;
using Managers;
using UnityEngine;

namespace Splendor
{
    public class PickBlindStoreCardAni : UIAnimation
    {
        private int _lv;
        public PickBlindStoreCardAni(SplendorGameUI ui,int lv) : base("PickBlindStoreCardAni",1,ui,false)
        {
            _lv = lv;
        }

        public override void PlayAni0()
        {
            var ui = GetUi<SplendorGameUI>();
            var blindStoreCard = UIManager.GetInst().CreateUIItem<BlindStoreCard>("splendor.ab", "BlindCard",
                ui.GetOperateArea().gameObject, new Dictionary<string, object>()
                {
                    { "lv", _lv },
                });
            ui.UIPayload["FoodCard"] = blindStoreCard;
            var endPos = (Vector2)ui.GetOperateArea().NewElementPos(blindStoreCard);
            blindStoreCard.transform.position = endPos;
            blindStoreCard.PlayIntro();
        }
    }
}
