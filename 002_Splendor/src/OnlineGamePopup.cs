/*
 * Offers two online entry points: creating a password-protected room or matchmaking. Each pushes
 * its popup on top of this one with no animation.
 */
using System.Collections.Generic;
using BaseUI;
using Google.Protobuf;
using Managers;
using Nice.Proto;
using UnityEngine;
using UnityEngine.UI;

namespace Splendor
{
    public class OnlineGamePopup : BasePopup
    {
        [SerializeField] private Button createRoomBtn;

        [SerializeField] private Button matchBtn;

        protected override void InitComponent0()
        {
            createRoomBtn.onClick.AddListener(() => { UIManager.GetInst().PushPopup<PwdInputPopup>(new PwdInputPopupFactory(), null, PopupAniType.None); });
            matchBtn.onClick.AddListener(() => { UIManager.GetInst().PushPopup<MatchPopup>(new MatchPopupFactory(), null, PopupAniType.None); });
        }
    }
}
