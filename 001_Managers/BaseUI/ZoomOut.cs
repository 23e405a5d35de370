using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace BaseUI
{
    /// <summary>
    /// Scales the popup to 0, then calls onFinish; the body is put back for reuse.
    /// </summary>
    public class ZoomOut : UIAnimation
    {
        public ZoomOut(BasePopup popup, UnityAction onFinish)
            : base(nameof(ZoomOut), UIPriority.Animation, popup, true, null, onFinish)
        {
        }

        public override void PlayAni0()
        {
            Transform target = GetUi<BasePopup>().AniTarget();
            target.DOScale(0f, 0.2f).OnComplete(() =>
            {
                AniFinish();
                target.localScale = Vector3.one;
            });
        }
    }
}
