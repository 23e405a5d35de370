using DG.Tweening;
using UnityEngine;

namespace BaseUI
{
    /// <summary>
    /// Slides the popup up from below the screen while it scales up.
    /// </summary>
    public class BottomAndScaleIntroAni : UIAnimation
    {
        public BottomAndScaleIntroAni(BasePopup popup) : base(popup)
        {
        }

        public override void PlayAni0()
        {
            Transform target = GetUi<BasePopup>().AniTarget();
            Vector2 pos = target.localPosition;
            target.localPosition = new Vector2(pos.x, pos.y - BottomIntroAni.Distance);
            target.localScale = Vector3.zero;
            target.DOScale(1f, 0.3f);
            target.DOLocalMove(pos, 0.3f).OnComplete(AniFinish);
        }
    }
}
