/*
 * Runs online matchmaking through three stages: options, matching and matched, each shown by its
 * own area and a resize tween. Opening the popup sends a start request built from the player-count
 * toggles. The reply switches to the matching view and subscribes to the matched notification.
 * That notification lists the matched players with confirm and reject buttons, and each player's
 * confirm notification is passed on to an animation. Once the local player confirms, the
 * start-game notification closes all popups and loads the game scene. Cancelling, going back to
 * the options or closing the popup all send the same cancel request.
 */
using System.Collections.Generic;
using BaseUI;
using DG.Tweening;
using Google.Protobuf;
using Managers;
using Nice.Proto;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Splendor
{
    public class MatchPopup : BasePopup
    {
        [SerializeField] private GameObject optionArea;

        [SerializeField] private GameObject matchingArea;

        [SerializeField] private GameObject matchedArea;

        /// <summary>
        /// The toggle at index i stands for a game of i + 2 players: bit i goes into the request
        /// mask, and i + 2 goes into the matching text.
        /// </summary>
        [SerializeField] private List<Toggle> playerNums;

        [SerializeField] private BaseBtn optionMatchBtn;
        [SerializeField] private TMP_Text matchTxt;
        [SerializeField] private TMP_Text matchTitle;
        [SerializeField] private BaseBtn matchBtn;
        [SerializeField] private BaseBtn optionBtn;
        [SerializeField] private GameObject matchedContent;

        // 匹配成功后继续
        [SerializeField] private BaseBtn confirmBtn;

        // 匹配成功后拒绝
        [SerializeField] private BaseBtn rejectBtn;

        /// <summary>
        /// Items for the players of the current match, keyed by player id. The dictionary is
        /// rebuilt on each matched notification and read when a player's confirm state changes.
        /// </summary>
        private Dictionary<int, MatchedPlayerInfoItem> matchedPlayerInfoItems = new();
        /// <summary>
        /// Group id taken from the last matched notification and sent back with both the confirm
        /// request and the reject request.
        /// </summary>
        private int matcherGroupId;
        /// <summary>
        /// Current stage. ShowOption sets it to option, StartMatch to matching and OnMatched to
        /// matched.
        /// </summary>
        private MatchPopupStatus status;

        protected override void InitComponent0()
        {
            optionBtn.AddClickListener(ShowOption);
            optionMatchBtn.AddClickListener(OptionStartMatch);
            confirmBtn.AddClickListener(ConfirmMatched);
            rejectBtn.AddClickListener(RejectMatched);
            AddCloseEvent(CloseMatchPopup);
            foreach (var t in playerNums)
            {
                t.onValueChanged.AddListener(OnPlayerNumChange);
            }
        }

        /// <summary>
        /// Matching starts immediately with the current toggle choices.
        /// </summary>
        public override void Init0(Dictionary<string, object> param)
        {
            StartMatch();

            // Losing the connection closes every popup, this one included.
            EventManager.GetInst().ListenEvent(this, GameEventType.Offline, OnOffline, -1, null, Configs.ExecutePriority.Normal);
        }

        private void OnOffline(Dictionary<string, object> param)
        {
            UIManager.GetInst().CloseAllPopup();
        }

        /// <summary>
        /// The options are hidden at once, but the request is sent only after the shrink tween
        /// finishes; the request's reply then runs ShowMatching.
        /// </summary>
        public void OptionStartMatch()
        {
            optionArea.SetActive(false);
            matchingArea.SetActive(true);
            rectTransform.DOSizeDelta(new Vector2(600, 400), 0.5f).OnComplete(
                () =>
                {
                    StartMatch();
                });
        }

        public void ShowOption()
        {
            // The cancel request goes out first; the areas swap only when the grow tween to
            // 600x600 completes.
            status = MatchPopupStatus.option;
            CancelMatch();
            rectTransform.DOSizeDelta(new Vector2(600, 600), 0.5f).OnComplete(
                () =>
                {
                    optionArea.SetActive(true);
                    matchingArea.SetActive(false);
                });
        }

        /// <summary>
        /// Close handler. It sends the cancel operation with no reply callback, so no widget of the
        /// closing popup is touched afterwards.
        /// </summary>
        public void CloseMatchPopup()
        {
            NetManager.WriteProto(ProtoMessageID.StartMatchReq, new StartMatchReq()
            {
                Operate = 2
            });
        }


        /// <summary>
        /// Operate 2 is the cancel operation and Operate 1 is start. On reply the match button
        /// becomes a start button again; its old cancel listener is removed first so that one click
        /// triggers only one action.
        /// </summary>
        public void CancelMatch()
        {
            NetManager.WriteProto(ProtoMessageID.StartMatchReq, new StartMatchReq()
            {
                Operate = 2
            }, msg =>
            {
                matchTxt.text = "";
                matchTitle.gameObject.SetActive(false);
                matchBtn.ChangeTxt(LocalizationManager.GetString("txt_start_match"));
                matchBtn.RemoveAllListeners();
                matchBtn.AddClickListener(() =>
                {
                    StartMatch();
                });
            });
        }

        /// <summary>
        /// The toggle's own value is ignored and all toggles are rescanned, so the options match
        /// button is disabled whenever no player count is chosen.
        /// </summary>
        private void OnPlayerNumChange(bool select)
        {
            bool canClick = false;
            for (int i = 0; i < playerNums.Count; i++)
            {
                if (playerNums[i].isOn)
                {
                    canClick = true;
                    break;
                }
            }

            if (!canClick)
            {
                optionMatchBtn.ChangeStatus(BtnStatus.Disable);
                return;
            }

            optionMatchBtn.ChangeStatus(BtnStatus.Highlight);
        }

        public void ShowMatching()
        {
            // Any MatchedNotify handler this object registered earlier is removed before the new
            // one is added, so repeated start and cancel cycles keep a single subscription.
            EventManager.GetInst().UnlistenNetEvent(gameObject, ProtoMessageID.MatchedNotify);
            EventManager.GetInst().ListenNetEvent(gameObject, ProtoMessageID.MatchedNotify,
                MatchedNotify.Parser,
                OnMatched);
            rectTransform.DOSizeDelta(new Vector2(600, 400), 0.5f).OnComplete(() =>
            {
                DoShowMatching();
            });
        }

        private void DoShowMatching()
        {
            optionArea.SetActive(false);
            matchingArea.SetActive(true);
            matchedArea.SetActive(false);
            matchTitle.gameObject.SetActive(true);
            matchBtn.ChangeTxt(LocalizationManager.GetString("txt_cancel_match"));
            string players = "";
            for (int i = 0; i < playerNums.Count; i++)
            {
                if (playerNums[i].isOn)
                {
                    // Example: with toggles 0 and 2 on, the string becomes "2/4/", and the next
                    // step cuts it to "2/4".
                    players += ((i + 2).ToString() + "/");
                }
            }

            players = players.Substring(0, players.Length - 1);
            matchTxt.text = players;
            matchBtn.RemoveAllListeners();
            matchBtn.AddClickListener(() =>
            {
                CancelMatch();
            });
        }

        private void StartMatch()
        {
            status = MatchPopupStatus.matching;
            // Example: with toggles 0 and 2 on, the mask is 1 | 4 = 5.
            int playerNumMask = 0;
            for (int i = 0; i < playerNums.Count; i++)
            {
                if (playerNums[i].isOn)
                {
                    playerNumMask |= 1 << i;
                }
            }

            // The matching view appears only after the server answers the start request.
            NetManager.WriteProto(ProtoMessageID.StartMatchReq,
                new StartMatchReq()
                {
                    PlayerNumMask = playerNumMask,
                    Operate = 1,
                }, msg =>
                {
                    ShowMatching();
                });
        }

        private void OnPlayerConfirmChange(IMessage msg)
        {
            MatchedConfirmNotify notify = (MatchedConfirmNotify)msg;
            int playerId = (int)DataManager.GetInst().FindCacheData("playerId");
            // 玩家自己选择放弃
            if (notify.PlayerId == playerId && notify.Operate == (int)MatchedConfirmOperate.reject)
            {
                UIManager.GetInst().ClosePopup(this, PopupAniType.None);
                return;
            }

            // Every other notification, including the local player's own confirm, goes to an
            // animation with the player's id, operation and status.
            PlayAni(new ChangeMatchedPlayerItem(this, notify.PlayerId, notify.Operate, notify.Status));
        }

        private void OnMatched(IMessage msg)
        {
            AudioManager.GetInst().PlaySoundByPath(Constant.AssetBundles_uiaudios, "Matched", gameObject);
            // The confirm and reject buttons are shown again here because ConfirmMatched hides
            // them.
            confirmBtn.gameObject.SetActive(true);
            rejectBtn.gameObject.SetActive(true);
            status = MatchPopupStatus.matched;
            EventManager.GetInst().UnlistenNetEvent(gameObject, ProtoMessageID.MatchedConfirmNotify);
            EventManager.GetInst().ListenNetEvent(gameObject, ProtoMessageID.MatchedConfirmNotify,
                MatchedConfirmNotify.Parser,
                OnPlayerConfirmChange);
            // The old items are destroyed and the new ones are built only after the resize tween
            // completes, using the group id and player list from this notification.
            rectTransform.DOSizeDelta(new Vector2(600, 600), 0.5f).OnComplete(() =>
            {
                matchedArea.SetActive(true);
                matchingArea.SetActive(false);
                MatchedNotify notify = (MatchedNotify)msg;
                matcherGroupId = notify.MatcherGourpId;
                // 清空之前匹配的用户
                matchedPlayerInfoItems.Clear();
                foreach (Transform child in matchedContent.transform)
                {
                    Destroy(child.gameObject);
                }

                foreach (var info in notify.PlayerInfos)
                {
                    var item = UIManager.GetInst().CreateUIItem<MatchedPlayerInfoItem>(Constant.AssetBundles_splendor,
                        "MatchedPlayerInfoItem", matchedContent, new Dictionary<string, object>()
                        {
                            { "playerInfo", info }
                        }, true);
                    matchedPlayerInfoItems[info.PlayerId] = item;
                }
            });
        }

        public void PlayerMatchedStatusChange(int playerId, int operate, int status)
        {
            // The item turns green for confirm and red for anything else. playerId must belong to
            // a player from the last matched notification, because the lookup has no fallback.
            matchedPlayerInfoItems[playerId].ChangeStatus(operate == (int)MatchedConfirmOperate.confirm);
            if (status == 2)
            {
                // 全部匹配成功
                PlayAni(new StartMatchAni(this));
            }
        }

        private void ConfirmMatched()
        {
            confirmBtn.gameObject.SetActive(false);
            rejectBtn.gameObject.SetActive(false);
            rectTransform.DOSizeDelta(new Vector2(600, 500), 0.5f);
            // The start-game listener is registered before the confirm request is sent. Its
            // handler turns the values of the players map into the list the game scene receives.
            EventManager.GetInst().ListenNetEvent(gameObject,
                ProtoMessageID.StartGameNotify, StartGameNotify.Parser,
                msg =>
                {
                    UIManager.GetInst().CloseAllPopup();
                    StartGameNotify notify = (StartGameNotify)msg;
                    GameInfo gameInfo = notify.GameInfo;
                    List<Nice.Proto.GamePlayerInfo> playerList = new List<Nice.Proto.GamePlayerInfo>(gameInfo.Players.Values);
                    LoadSceneManager.GetInst().LoadScene("GameScene", new Dictionary<string, object>()
                    {
                        { "playerInfos", playerList },
                        { "gameType", GameType.Online },
                    });
                });
            NetManager.WriteProto(ProtoMessageID.MatchedConfirmReq, new MatchedConfirmReq
            {
                Operate = (int)MatchedConfirmOperate.confirm,
                MatcherGourpId = matcherGroupId
            });
        }

        private void RejectMatched()
        {
            // The reject animation plays and the reject operation is sent with the same group id.
            // When the server reports this reject for the local player, OnPlayerConfirmChange
            // closes the popup.
            PlayAni(new RejectMatch(this));
            NetManager.WriteProto(ProtoMessageID.MatchedConfirmReq, new MatchedConfirmReq
            {
                Operate = (int)MatchedConfirmOperate.reject,
                MatcherGourpId = matcherGroupId
            });
        }
    }
}
