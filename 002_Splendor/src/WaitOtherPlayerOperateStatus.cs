/*
 * Idle state while another player acts: confirm and cancel are turned off, the food operation area
 * is hidden, and nothing is made clickable.
 */
using Google.Protobuf.Collections;
using Nice.Proto;
using UnityEngine;
using static Managers.NetManager;

namespace Splendor
{
    public class WaitOtherPlayerOperateStatus : UiOperateStatus
    {

        public override void Enter0(SplendorGameUI ui)
        {
            ui.GetOperateArea().SetCanCancel(false);
            ui.GetOperateArea().SetCanConfirm(false);
            ui.GetOperateArea().HideFoodOperArea();
        }
    }
}
