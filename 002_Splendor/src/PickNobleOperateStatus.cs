/*
 * UI state for choosing a noble: on entry each noble item at the given indexes plays its can-pick
 * animation, and on exit the animation stops.
 */
using BaseUI;
using System.Collections.Generic;
using UnityEngine;

namespace Splendor
{
    public class PickNobleOperateStatus : UiOperateStatus
    {

        /// <summary>
        /// Positions in the noble area's NobleItems, fixed for the life of this state.
        /// </summary>
        private List<int> _nobleIdxs;

        public PickNobleOperateStatus(List<int> nobleIdxs)
        {
            _nobleIdxs = nobleIdxs;
        }

        public override void Enter0(SplendorGameUI ui)
        {
            foreach (var idx in _nobleIdxs)
            {
                var item = ui.GetNobleArea().NobleItems[idx];
                // Empty noble slots are skipped.
                item?.PlayCanPickAni(true);
            }
        }

        public override void Exit0(SplendorGameUI ui)
        {
            foreach (var idx in _nobleIdxs)
            {
                var item = ui.GetNobleArea().NobleItems[idx];
                item?.StopAni();
            }
        }
    }
}
