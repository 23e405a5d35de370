/*
 * UI state after two different elements are taken: only stacks of kinds not yet picked offer their
 * top element, and a third pick of any kind ends picking.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Splendor
{
    public class SelectTwoDiffEleStatus : UiOperateStatus
    {
        public override void Enter0(SplendorGameUI ui)
        {
            ui.SetCanCancel(true);
            AddClickToFoods(ui);
            var elements = (List<FoodElement>)ui.UIPayload["FoodElements"];
            // Ids already picked; picks of kinds 1 and 3, for example, leave only stacks of other
            // kinds clickable.
            var ids = new HashSet<int>();
            foreach (var selectEle in elements)
            {
                ids.Add(selectEle.FoodElementId);
            }
            foreach (var stack in ui.FoodElementStacks.Values)
            {
                if (ids.Contains(stack.FoodElementId))
                {
                    continue;
                }
                var element = stack.Peek();
                if (element != null)
                {
                    operatedEle.Add(element);
                    element.ChangeCanClick(true);
                }
            }
        }

        public override void AddOperate(SplendorGameUI ui, Dictionary<string, object> param)
        {
            ui.ChangeOperateStatus(new SelectEleFinishStatus());
        }
    }
}
