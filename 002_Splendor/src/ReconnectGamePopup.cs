/*
 * Spins the reconnect image endlessly while the popup is shown, one full clockwise turn per
 * second.
 */
using System.Collections.Generic;
using BaseUI;
using DG.Tweening;
using UnityEngine;

namespace Splendor
{
    public class ReconnectGamePopup : BasePopup
    {
        [SerializeField] private Transform reconnectImg;

        public override void Init0(Dictionary<string, object> param)
        {
            reconnectImg.DORotate(new Vector3(0, 0, -360), 1, RotateMode.FastBeyond360)
                .SetLoops(-1);
        }
    }
}
