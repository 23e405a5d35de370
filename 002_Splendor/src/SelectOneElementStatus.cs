/*
 * UI state after one element is taken: food cards and top elements become clickable, and the
 * second pick decides between two of a kind and different kinds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Splendor
{
    public class SelectOneElementStatus : UiOperateStatus
    {
        public override void Enter0(SplendorGameUI ui)
        {
            ui.UIPayload["OperateType"] = 1;
            AddClickToFoods(ui);
            var selectEle = ((List<FoodElement>)ui.UIPayload["FoodElements"])[0];
            var selectEleId = selectEle.FoodElementId;
            foreach(var stack in ui.FoodElementStacks.Values)
            {
                var element = stack.Peek();
                if (element != null)
                {
                    // A second element of the picked kind is offered only if its stack still holds
                    // two or more: with one left it stays unclickable, with three it is enabled.
                    if (selectEleId == stack.FoodElementId && stack.Elements.Count < 2)
                    {
                        continue;
                    }
                    operatedEle.Add(element);
                    element.ChangeCanClick(true);
                }
            }
            ui.SetCanCancel(true);
        }

        public override void AddOperate(SplendorGameUI ui, Dictionary<string, object> param)
        {
            var eles = (List<FoodElement>)ui.UIPayload["FoodElements"];
            var element = (FoodElement) param["foodElement"];
            // The same id as the first pick means two of a kind, which ends picking.
            if (eles[0].FoodElementId == element.FoodElementId)
            {
                ui.ChangeOperateStatus(new SelectEleFinishStatus());
            } else
            {
                ui.ChangeOperateStatus(new SelectTwoDiffEleStatus());
            }
        }
    }
}
