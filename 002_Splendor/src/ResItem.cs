/*
 * Shows one element's food count and element count, and keeps both as properties that other code
 * reads. Init0 zeroes both counts. When a sub button is assigned, Init0 wires it to dispatch
 * CliClickReturnElement with this element id, and the button starts hidden.
 */
using System.Collections.Generic;
using Configs;
using BaseUI;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Splendor
{
    public class ResItem : UIItem
    {
        [SerializeField] private Image foodBg;
        [SerializeField] private TMP_Text foodNumTxt;
        [SerializeField] private TMP_Text elementNumTxt;
        [SerializeField] private Button subBtn;
         private int elementId; 
        public int ElementNum { get; set; }
        public int FoodNum { get; set; }

        public TMP_Text GetFoodNumTxt()
        {
            return foodNumTxt;
        }

        public TMP_Text GetElementNumTxt()
        {
            return elementNumTxt;
        }
        
        public override void Init0(Dictionary<string, object> param)
        {
            elementId = (int)param["foodElementId"];
            var configElement = Configs.FoodElementConfig.findById(elementId);
            foodBg.color = Util.GameUtil.HexToColor(configElement.borderColor);
            SetFoodNum(0, true);
            SetElementNum(0);
            // The button is optional on the prefab; this Unity null check skips the wiring when it
            // is not assigned.
            if (subBtn)
            {
                subBtn.onClick.AddListener(() =>
                {
                    EventManager.GetInst()
                        .DispatchEvent(SplendorGameEvent.CliClickReturnElement,
                            new Dictionary<string, object> { { "foodElementId", elementId } });
                });
                SetSubBtnCanClick(false);
            }
        }

        /// <summary>
        /// With changeTxt false only FoodNum changes, so the label keeps its old value until it is
        /// set elsewhere, for example through GetFoodNumTxt.
        /// </summary>
        public void SetFoodNum(int foodNum, bool changeTxt = true)
        {
            FoodNum = foodNum;
            if (changeTxt)
            {
                foodNumTxt.text = foodNum.ToString();
            }
        }

        public void SetElementNum(int elementNum)
        {
            ElementNum = elementNum;
            elementNumTxt.text = elementNum.ToString();
        }

        /// <summary>
        /// Hides the whole button object rather than making it non-interactable.
        /// </summary>
        public void SetSubBtnCanClick(bool canClick)
        {
            subBtn.gameObject.SetActive(canClick);
        }
    }
}
