/*
 * Preview UI that, on init, fills its two test panels with items for every configured food element
 * and every configured food card.
 */
using System.Collections.Generic;
using BaseUI;
using UnityEngine;

namespace Splendor
{
    public class SplendorTestUI : AbstractUI
    {
        [SerializeField] private FoodElementTest foodElementTest;
        [SerializeField] private FoodTest foodTest;
        public override void Init0(Dictionary<string, object> param)
        {
            foodElementTest.LoadAllFood();
            foodTest.LoadAllFoods();
        }
    }
}
