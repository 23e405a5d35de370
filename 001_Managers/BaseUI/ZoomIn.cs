/*
 * Intro that scales the popup's animation target from zero to full size over 0.3 seconds.
 */
using DG.Tweening;
using UnityEngine;

namespace BaseUI
{
    /// <summary>
    /// Scales the popup from 0 to 1.
    /// </summary>
    public class ZoomIn : UIAnimation
    {
        public ZoomIn(BasePopup popup) : base(popup)
        {
        }

        public override void PlayAni0()
        {
            Transform target = GetUi<BasePopup>().AniTarget();
            target.localScale = Vector3.zero;
            // Calling AniFinish on completion lets the UI's animation queue move on.
            target.DOScale(1f, 0.3f).OnComplete(AniFinish);
        }
    }
}
