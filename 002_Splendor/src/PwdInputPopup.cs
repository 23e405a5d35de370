/*
 * Creates an online room protected by the typed password. The reply closes a popup and opens the
 * room lobby.
 */
using System.Collections.Generic;
using BaseUI;
using Google.Protobuf;
using Managers;
using Nice.Proto;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Splendor
{
    public class PwdInputPopup : BasePopup
    {
        [SerializeField] private TMP_InputField pwdInput;

        [SerializeField] private Button confirmBtn;

        protected override void InitComponent0()
        {
            confirmBtn.onClick.AddListener(() =>
            {
                CreateOnlineRoom();
            });
        }

        private void CreateOnlineRoom()
        {
            NetManager.WriteProto(ProtoMessageID.RoomCreateReq, new CreateRoomReq()
            {
                Pwd = pwdInput.text
            }, msg =>
            {
                UIManager.GetInst().ClosePopup(null);
                // The reply body is parsed as room info and passed under "roomInfoNotify", the key
                // OnlineGameUI.Init0 reads.
                Nice.Proto.RoomInfoNotify notify = Nice.Proto.RoomInfoNotify.Parser.ParseFrom(msg.MsgBody);
                UIManager.GetInst()
                    .CreateUI<OnlineGameUI>(new OnlineGameUIFactory(), new Dictionary<string, object>()
                        {{"roomInfoNotify", notify}}, UIIntroType.None);
            });
        }
    }
}
