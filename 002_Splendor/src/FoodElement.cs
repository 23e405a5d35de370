/*
 * A single clickable food element token. Init0 loads its sprite and border colour from config for
 * the given element id. A click dispatches CliClickFoodElement only if the config allows the
 * element to be operated and ChangeCanClick has enabled it. CurrentPos lets an element report
 * where it is going while a move tween is still running.
 */
using System.Collections.Generic;
using BaseUI;
using Configs;
using Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Util;
using Button = UnityEngine.UI.Button;

namespace Splendor
{
    public class FoodElement : UIItem
    {
        [SerializeField] private Image border;
        [SerializeField] private Image img;
        private bool canClick;
        private FoodElementConfig foodElementConfig;

        public int FoodElementId { get; set; }
        /// <summary>
        /// While set, this holds the element's destination, and GetCurrentPos reports it instead of
        /// the position it has during the tween.
        /// </summary>
        public Tuple2<float, float> CurrentPos { get; set; }

        public override void Init0(Dictionary<string, object> param)
        {
            FoodElementId = (int)param["foodElementId"];
            foodElementConfig = FoodElementConfig.findById(FoodElementId);
            img.sprite = GameObjectManager.LoadSprite("splendor.ab", foodElementConfig.img);
            border.color= GameUtil.HexToColor(foodElementConfig.borderColor);
            // The listener is removed before it is added, so calling Init0 again leaves one
            // OnClick handler rather than two.
            GetComponentInChildren<Button>().onClick.RemoveListener(OnClick);
            GetComponentInChildren<Button>().onClick.AddListener(OnClick);
        }

        /// <summary>
        /// SvrElementReturnToStackAni sets CurrentPos before a move and clears it when the move
        /// ends. Between those points, stack-top sums use the destination rather than the element's
        /// position mid-flight.
        /// </summary>
        public Vector2 GetCurrentPos()
        {
            if (CurrentPos == null)
            {
                return transform.localPosition;
            }

            return new Vector2(CurrentPos.a, CurrentPos.b);
            
        }

        /// <summary>
        /// Centred anchors make sizeDelta the element's actual width and height, whatever anchors
        /// the prefab had.
        /// </summary>
        public void ChangeSize(float width, float height)
        {
            GetRectTransform().sizeDelta = new Vector2(width, height);
            GetRectTransform().anchorMax = new Vector2(0.5f, 0.5f);
            GetRectTransform().anchorMin = new Vector2(0.5f, 0.5f);
        }

        public void ChangePos(int x, int y)
        {
            GetRectTransform().anchoredPosition = new Vector2(x, y);
        }

        public void ChangeCanClick(bool canClick)
        {
            this.canClick = canClick;
        }

        public void OnClick()
        {
            if (foodElementConfig.canOperate && canClick)
            {
                AudioManager.GetInst().PlaySoundByPath("gameaudios.ab", "PickElement", gameObject);
                EventManager.GetInst().DispatchEvent(SplendorGameEvent.CliClickFoodElement, new (){
                    {"foodElement", this}
                });
            }
        }
    }
}
