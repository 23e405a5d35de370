/*
 * A small badge for one noble requirement, tinted with the element's border colour and showing the
 * required count.
 */
using BaseUI;
using Configs;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace Splendor
{
    public class NobleReqItem : UIItem
    {
        [SerializeField] private Image bg;
        [SerializeField] private TMP_Text numTxt;

        public override void Init0(Dictionary<string, object> param)
        {
            int foodElementId = (int)param["foodElementId"];
            int num = (int)param["num"];

            FoodElementConfig foodElementConfig = FoodElementConfig.findById(foodElementId);
            bg.color = GameUtil.HexToColor(foodElementConfig.borderColor);
            numTxt.text = num.ToString();

        }
    }
}
