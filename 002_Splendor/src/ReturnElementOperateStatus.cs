/*
 * UI state for handing elements back: resource items holding at least one element get a clickable
 * minus button on entry, and exit turns those buttons off again.
 */
using UnityEngine;

namespace Splendor
{
    public class ReturnElementOperateStatus : UiOperateStatus
    {
        public override void Enter0(SplendorGameUI ui)
        {
            foreach (var res in ui.ResItems.Values)
            {
                if (res.ElementNum > 0)
                {
                    res.SetSubBtnCanClick(true);
                }
            }
        }

        public override void Exit0(SplendorGameUI ui)
        {
            foreach (var res in ui.ResItems.Values)
            {
                // Checks the counts at exit time, not the ones seen on entry.
                if (res.ElementNum > 0)
                {
                    res.SetSubBtnCanClick(false);
                }
            }
        }
    }
}
