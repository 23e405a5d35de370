/*
 * Plays the intro of every board card for levels 1 to 3, staggered by 0.2 s per slot and by 0.2 s
 * per level. For example, the level-3 card in slot 2 starts at 2*0.2+0.4 = 0.8 s. The animation
 * ends after the largest start delay, not when the last intro finishes.
 */
using System.Collections.Generic;
using System.Linq;
using BaseUI;
using DG.Tweening;
using Managers;
using UnityEngine;
using UnityEngine.Events;

namespace Splendor
{
    public class PlayFoodIntroAni : UIAnimation
    {
        public PlayFoodIntroAni(SplendorGameUI ui, Dictionary<string, object> param = null, UnityAction finishCallback = null)  : base("PlayFoodIntroAni", UIPriority.Animation, ui, true, param, finishCallback)
        {
        }

        public override void PlayAni0()
        {
            var ui = GetUi<SplendorGameUI>();
            var delay = 0.0f;
            var delaytime = 0.0f;
            for (var lv=1; lv<=3; lv++)
            {
                var foodList = ui.FoodAreaDictionary[lv];
                for (var i = 0; i < foodList.Count; ++i)
                {
                    var cardDelay = i * 0.2f + delay;
                    foodList[i].SetIntroDelay(cardDelay);
                    foodList[i].PlayIntro();
                    delaytime = Mathf.Max(delaytime, cardDelay);
                }

                delay += 0.2f;
            }

            ui.WaitSubAniFinish(delaytime, this);
        }
    }
}
