/*
 * Lets the player edit their name and avatar. Init0 loads the cached player info into the name
 * field and avatar image, and listens for avatar-changed events, which replace the pending avatar.
 * Saving writes both values into the cached info, stores it, announces the new name, sends a
 * change request to the server and closes the popup.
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
    public class PlayerInfoPopup : BasePopup
    {
        [SerializeField] private TMP_InputField nameInput;

        [SerializeField] private Button avatar;

        [SerializeField] private BaseBtn saveBtn;

        /// <summary>
        /// The avatar chosen in this popup; it is written into the cached info only on save.
        /// </summary>
        private string avatarPath;

        protected override void InitComponent0()
        {
            avatar.onClick.AddListener(ShowAvatarPopup);
            nameInput.onValueChanged.AddListener((val) =>
            {
                // An empty name disables saving. Assigning the loaded name in Init0 also fires
                // this listener, so the button starts in the right state.
                if (string.IsNullOrEmpty(val))
                {
                    saveBtn.ChangeStatus(BtnStatus.Disable);
                    return;
                }

                saveBtn.ChangeStatus(BtnStatus.Highlight);
            });
            saveBtn.AddClickListener(SaveInfo);
        }

        public override void ResetStatus()
        {
        }

        public override void Init0(Dictionary<string, object> param)
        {
            PlayerInfo playerInfo = (PlayerInfo)DataManager.GetInst().FindCacheData("playerInfo");
            nameInput.text = playerInfo.PlayerName;
            avatarPath = playerInfo.Avatar;
            avatar.image.sprite =
                GameObjectManager.LoadSprite("avatar.ab", playerInfo.Avatar);
            EventManager.GetInst().ListenEvent(this, GameEventType.AvatarChanged, OnPickAvatar);
        }

        private void SaveInfo()
        {
            PlayerInfo playerInfo = (PlayerInfo)DataManager.GetInst().FindCacheData("playerInfo");

            // The cached object is changed in place, so any other reader of "playerInfo" sees the
            // new values.
            playerInfo.PlayerName = nameInput.text;
            playerInfo.Avatar = avatarPath;
            DataManager.GetInst().Save(Constant.PlayerInfoTableId, playerInfo.BuildProto());
            EventManager.GetInst().DispatchEvent(GameEventType.PlayerNameChanged,
                new Dictionary<string, object>()
                {
                    { "playerName", playerInfo.PlayerName }
                });
            ChangePlayerInfoReq req = new ChangePlayerInfoReq()
            {
                PlayerName = playerInfo.PlayerName,
                Avatar = playerInfo.Avatar
            };
            // If the request cannot be written, the local flag named for a pending player-info
            // sync is set to "1".
            if (!NetManager.WriteProto(ProtoMessageID.ChangePlayerInfoReq, req))
            {
                DataManager.GetInst()
                    .SetLocalData(DataManager.LOCAL_NEED_SYNC_PLAYER_INFO, "1");
            }

            UIManager.GetInst().ClosePopup(this, PopupAniType.ZoomIn);
        }

        private void OnPickAvatar(Dictionary<string, object> param)
        {
            // Only the pending path and the image change here; nothing is stored until SaveInfo
            // runs.
            avatarPath = (string)param["avatarPath"];
            avatar.image.sprite =
                GameObjectManager.LoadSprite("avatar.ab", avatarPath);
        }

        private void ShowAvatarPopup()
        {
            UIManager.GetInst().PushPopup<AvatarPopup>(new AvatarPopupFactory(), null, PopupAniType.None);
        }
    }
}
