/*
 * An animation step that closes the match popup with no popup animation and reports itself
 * finished immediately.
 */
using UnityEngine;
using BaseUI;
using Managers;

namespace Splendor
{
    public class RejectMatch : UIAnimation
    {
        public RejectMatch(MatchPopup popup) : base(popup)
        {
        }

        public override void PlayAni0()
        {
            MatchPopup popup = GetUi<MatchPopup>();
            UIManager.GetInst().ClosePopup(popup, PopupAniType.None);
            AniFinish();
        }
    }

}
