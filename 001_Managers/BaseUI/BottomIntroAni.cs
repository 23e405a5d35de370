/*
 * Intro that lowers the popup's animation target by Distance and tweens it back up to where it
 * was.
 */
using DG.Tweening;
using UnityEngine;

namespace BaseUI
{
    /// <summary>
    /// Slides the popup up from below the screen.
    /// </summary>
    public class BottomIntroAni : UIAnimation
    {
        /// <summary>
        /// Also used by BottomAndScaleIntroAni and BottomOutro, so changing it changes all three.
        /// </summary>
        internal const float Distance = 1600f;

        public BottomIntroAni(BasePopup popup) : base(popup)
        {
        }

        public override void PlayAni0()
        {
            Transform target = GetUi<BasePopup>().AniTarget();
            Vector2 pos = target.localPosition;
            target.localPosition = new Vector2(pos.x, pos.y - Distance);
            target.DOLocalMove(pos, 0.3f).OnComplete(AniFinish);
        }
    }
}
