/*
 * Displays a required count for one food element and tints the background with that element's
 * configured border colour, reading "foodElementId" and "num" from the init parameters.
 */
using System.Collections.Generic;
using BaseUI;
using Configs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Splendor
{
    public class RequireFoodItem : UIItem
    {
        [SerializeField] private TMP_Text numTxt;
        [SerializeField] private Image bg;
        public override void Init0(Dictionary<string, object> param)
        {
            var elementId = (int)param["foodElementId"];
            var num = (int)param["num"];
            var configElement = Configs.FoodElementConfig.findById(elementId);
            numTxt.text = num.ToString();
            bg.color = Util.GameUtil.HexToColor(configElement.borderColor);
        }
    }
}
