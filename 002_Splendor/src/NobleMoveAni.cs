/*
 * Flies the noble tile at _nobleIdx in the noble area to its new owner: the local resource panel
 * when _isSelf, otherwise that player's area position. The tile is moved under the UI root so it
 * can leave its area. It then moves for 0.5 s, is destroyed, and AniFinish is called.
 */
using BaseUI;
using DG.Tweening;
using Managers;
using UnityEngine;

namespace Splendor
{
    public class NobleMoveAni : UIAnimation
    {
        private int _nobleIdx;
        private bool _isSelf;
        private int _playerId;
        
        public NobleMoveAni(SplendorGameUI ui, int nobleIdx, bool isSelf, int playerId) : base("NobleMoveAni", UIPriority.Animation, ui)
        {
            _nobleIdx = nobleIdx;
            _isSelf = isSelf;
            _playerId = playerId;
        }

        public override void PlayAni0()
        {
            var ui = GetUi<SplendorGameUI>();
            var endPos = _isSelf
                ? (Vector2)(ui.GetMyResContent().transform.position)
                : (Vector2)(ui.GetPlayerArea().PlayerPos(_playerId));
            var nobleItem = ui.GetNobleArea().NobleItems[_nobleIdx];
            nobleItem.transform.SetParent(ui.transform);
            nobleItem.transform.DOMove(endPos, 0.5f).OnComplete(() =>
            {
                GameObjectManager.DestroyGameObject(nobleItem);
                AniFinish();
            });
        }
    }
}
