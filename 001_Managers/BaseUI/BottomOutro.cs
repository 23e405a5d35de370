using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace BaseUI
{
    /// <summary>
    /// Slides the popup down off the screen, then calls onFinish; the body is put back for reuse.
    /// </summary>
    public class BottomOutro : UIAnimation
    {
        public BottomOutro(BasePopup popup, UnityAction onFinish)
            : base(nameof(BottomOutro), UIPriority.Animation, popup, true, null, onFinish)
        {
        }

        public override void PlayAni0()
        {
            Transform target = GetUi<BasePopup>().AniTarget();
            Vector2 pos = target.localPosition;
            target.DOLocalMove(new Vector2(pos.x, pos.y - BottomIntroAni.Distance), 0.3f).OnComplete(() =>
            {
                AniFinish();
                target.localPosition = pos;
            });
        }
    }
}
