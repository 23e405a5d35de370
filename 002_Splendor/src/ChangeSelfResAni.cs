/*
 * Writes changed resource counts into the local player's resource items and then refreshes the
 * element count text. Both maps come from the param dictionary and are keyed by resource id.
 */
using System.Collections.Generic;
using BaseUI;
using UnityEngine.Events;

namespace Splendor
{
    public class ChangeSelfResAni : UIAnimation
    {
        public ChangeSelfResAni(SplendorGameUI ui, Dictionary<string, object> param = null, UnityAction finishCallback = null) 
            : base("ChangeSelfResAni", UIPriority.Animation, ui, false, param, finishCallback)
        {
        }

        public override void PlayAni0()
        {
            var ui = GetUi<SplendorGameUI>();
            // Each map goes from resource id to the number handed to the item's setter. A null map
            // skips that kind of resource, and each id must exist in ui.ResItems.
            var eleChange = (Dictionary<int, int>) Param["changeEle"];
            var foodChange = (Dictionary<int, int>) Param["changeFood"];
            if (eleChange != null)
                foreach (var resId in eleChange.Keys)
                {
                    ui.ResItems[resId].SetElementNum(eleChange[resId]);
                }
            if (foodChange != null)
                foreach (var resId in foodChange.Keys)
                {
                    ui.ResItems[resId].SetFoodNum(foodChange[resId]);
                }
            // The count text is refreshed once after both maps are applied, not once per item.
            ui.ChangeElementNumTxt();
        }
    }
}
