/*
 * Element picking is over: food cards become clickable, no elements do, and confirm and cancel are
 * on.
 */
using UnityEngine;

namespace Splendor
{
    public class SelectEleFinishStatus : UiOperateStatus
    {
        public override void Enter0(SplendorGameUI ui)
        {
            AddClickToFoods(ui);
            ui.SetCanConfirm(true);
            ui.SetCanCancel(true);
        }
    }
}
