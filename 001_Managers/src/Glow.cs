/*
 * Sizes and places a UI element over another element found by path, with optional pixel
 * adjustments.
 */
using System;
using System.Collections.Generic;
using BaseUI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Managers
{
    public class Glow:UIItem
    {
        private RectTransform target;
        /// <summary>
        /// param must hold "pointPath"; "offset" and "sizeChange" are "x|y" strings of integers
        /// added to the copied position and size. Example: offset "10|-5" moves the element 10
        /// right and 5 down; int.Parse throws on any part that is not an integer.
        /// </summary>
        public override void Init0(Dictionary<string, object> param)
        {
            string pointPath = (string)param["pointPath"];
            target = GameManager.GetUIManager().FindByPath(pointPath);
            rectTransform.sizeDelta = new Vector2(target.sizeDelta.x, target.sizeDelta.y);
            // The world position is matched first, and the offset is then added in anchored
            // coordinates.
            rectTransform.position = target.position;
            if (param.ContainsKey("offset"))
            {
                string[] offset = ((string)param["offset"]).Split('|');
                rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x+int.Parse(offset[0]), rectTransform.anchoredPosition.y+int.Parse(offset[1]));
            }
            if (param.ContainsKey("sizeChange"))
            {
                string[] sizeChange = ((string)param["sizeChange"]).Split('|');
                rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x+int.Parse(sizeChange[0]), rectTransform.sizeDelta.y+int.Parse(sizeChange[1]));
            }
        }
    }
}
