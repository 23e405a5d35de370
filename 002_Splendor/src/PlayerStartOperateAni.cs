/*
 * When played, sets the game UI's operate status to a new RoundStartOperateStatus(true); nothing
 * moves, and no finish call is made here.
 */
using BaseUI;
using UnityEngine;

namespace Splendor
{
    public class PlayerStartOperateAni : UIAnimation
    {
        public PlayerStartOperateAni(SplendorGameUI ui) : base("PlayerStartOperateAni", UIPriority.Animation, ui, false)
        {
        }

        public override void PlayAni0()
        {
            var ui = GetUi<SplendorGameUI>();
            ui.ChangeOperateStatus(new RoundStartOperateStatus(true));
        }
    }
}
