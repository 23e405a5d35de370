/*
 * Shows a score change on either the local player's score text or another player's info item. The
 * text scales up to 1.2 over 0.2 seconds, switches to the new value at that peak, scales back to
 * 1.0 over 0.2 seconds, and then the animation reports itself finished.
 */
using BaseUI;
using DG.Tweening;
using TMPro;
using UnityEngine;
namespace Splendor
{
    public class ChangeScoreAni : UIAnimation
    {
        private int _score;
        private bool _isSelf;
        private int _playerId;
        public ChangeScoreAni(SplendorGameUI ui, int playerId, bool isSelf, int score) 
            : base("ChangeScoreAni", UIPriority.Animation, ui, true)
        {
            _score = score;
            _isSelf = isSelf;
            _playerId = playerId;
        }
        public override void PlayAni0()
        {
            var scoreTxt = GetScoreTmp();
            var sequence = DOTween.Sequence();
            // The new number is written in the first tween's OnComplete, so it appears while the
            // label is enlarged rather than before the pulse starts.
            sequence.Append(scoreTxt.transform.DOScale(new Vector2(1.2f, 1.2f), 0.2f).OnComplete(() =>
            {
                scoreTxt.text = _score.ToString();
            }));
            sequence.Append(scoreTxt.transform.DOScale(new Vector2(1.0f, 1.0f), 0.2f));
            sequence.AppendCallback(() =>
            {
                AniFinish();
            });
            sequence.Play();
        }

        public TMP_Text GetScoreTmp()
        {
            if (_isSelf)
            {
                return GetUi<SplendorGameUI>().GetScoreTxt();
            }
            else
            {
                // Other players' score text is reached through the player area, which looks up the
                // info item by player id.
                return GetUi<SplendorGameUI>().GetPlayerArea().GetPlayerInfoItem(_playerId).GetScoreTxt();
            }
        }
    }
}
