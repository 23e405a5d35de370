/*
 * An animation step that applies one player's matched-status change to the match popup, then
 * passes itself with 0.5 seconds to the popup's WaitSubAniFinish instead of calling AniFinish.
 */
using UnityEngine;
using BaseUI;
using DG.Tweening;

namespace Splendor
{
    public class ChangeMatchedPlayerItem : UIAnimation
    {
        private int _playerId;
        private int _operate;
        private int _status;

        /// <summary>
        /// The three values are kept unchanged and forwarded together to PlayerMatchedStatusChange
        /// when the step plays.
        /// </summary>
        public ChangeMatchedPlayerItem(MatchPopup popup, int playerId, int operate, int status) : base(popup)
        {
            _playerId = playerId;
            _operate = operate;
            _status = status;
        }

        public override void PlayAni0()
        {
            MatchPopup popup = GetUi<MatchPopup>();
            popup.PlayerMatchedStatusChange(_playerId, _operate, _status);
            popup.WaitSubAniFinish(0.5f, this);
        }
    }

}
