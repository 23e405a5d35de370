/*
 * A vertical pile of tokens of one element type. Elements is kept in bottom-to-top order.
 * LoadElement creates the initial tokens at 10-unit vertical steps. Push, Pop and Peek work on the
 * end of the list. TopPos gives the local position where the next token should land.
 */
using System.Collections.Generic;
using BaseUI;
using DG.Tweening;
using Managers;
using UnityEngine;
using Util;

namespace Splendor
{
    public class FoodElementStack : UIItem
    {
        /// <summary>
        /// Vertical offset between stacked tokens: token i sits at y = i * 10, so three tokens sit
        /// at 0, 10 and 20.
        /// </summary>
        private const int spacing = 10;
        public int FoodElementId { get; set; }
        public List<FoodElement> Elements { get; set; } = new List<FoodElement>();

        public override void Init0(Dictionary<string, object> param)
        {
            int num = (int)param["num"];
            this.FoodElementId = (int) param["foodElementId"];
            LoadElement(num);
        }

        /// <summary>
        /// Sibling order is set to match list order, so tokens later in the list draw over earlier
        /// ones.
        /// </summary>
        public void SortElement()
        {
            for (int i = 0; i < Elements.Count; i++)
            {
                Elements[i].transform.SetAsLastSibling();
            }
        }

        /// <summary>
        /// Only the list changes; the caller must parent and place the element itself.
        /// </summary>
        public void Push(FoodElement foodElement)
        {
            Elements.Add(foodElement);
        }

        /// <summary>
        /// The list must not be empty, because Elements[^1] has nothing to return; Peek returns
        /// null in that case instead.
        /// </summary>
        public FoodElement Pop()
        {
            FoodElement foodElement = Elements[^1];
            Elements.RemoveAt(Elements.Count - 1);
            return foodElement;
        }

        public FoodElement Peek()
        {
            if (Elements.Count == 0)
            {
                return null;
            }
            return Elements[^1];
        }
        
        public void LoadElement(int num)
        {


            for (int i = 0; i < num; i++)
            {
                FoodElement foodElement =
                    UIManager.GetInst().CreateUIItem<FoodElement>("splendor.ab", "FoodElement",
                        gameObject,
                        new()
                        {
                            {"foodElementId", FoodElementId}
                        }, true);
                foodElement.name = $"FoodElement_{FoodElementId}_{i}";
                Elements.Add(foodElement);
                foodElement.ChangePos(0, i * spacing);
            }
        }

        /// <summary>
        /// Returns one spacing above the top token's current or destination position. With tokens
        /// at 0, 10 and 20 it returns (0, 30); an empty stack gives (0, 0).
        /// </summary>
        public Vector2 TopPos()
        {
            if (Elements.Count == 0)
            {
                return Vector2.zero;
            }

            Vector2 topPos = Peek().GetCurrentPos();
            
            return new Vector2(topPos.x, topPos.y + spacing);
        }
    }
}
