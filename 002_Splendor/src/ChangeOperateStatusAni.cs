/*
 * Queued UI step that, when played, sets the game UI's operate status to the value given at
 * construction and finishes at once, with no tween.
 */
using BaseUI;
using UnityEngine.Events;
namespace Splendor
{
    public class ChangeOperateStatusAni : UIAnimation
    {
        private UiOperateStatus _status;
        public ChangeOperateStatusAni(SplendorGameUI ui, UiOperateStatus status) 
            : base(ui, UIPriority.Animation, true)
        {
            _status = status;
        }
        public override void PlayAni0()
        {
            GetUi<SplendorGameUI>().ChangeOperateStatus(_status);
            AniFinish();
        }
    }
}
