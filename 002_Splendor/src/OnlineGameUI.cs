/*
 * Drives the lobby of an online room. Init0 fills the seats from the room info it receives, shows
 * the start button to the room master and the ready button to everyone else, and lets the master
 * kick the other seats. Room-change notifications then fill or empty seats and move master
 * controls to the local player when they become master. After each change the start button is
 * checked again. A removal aimed at the local player closes the lobby, and the start-game
 * notification loads the game scene.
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
    public class OnlineGameUI : AbstractUI
    {
        /// <summary>
        /// Seats are indexed by the server's seat index, so every Idx received must fall within
        /// this list.
        /// </summary>
        [SerializeField] private List<RoomPlayerItem> playerItems;
        [SerializeField] private BaseBtn startBtn;
        [SerializeField] private Button backBtn;
        [SerializeField] private BaseBtn readyBtn;

        /// <summary>
        /// Local ready state. ChangeReady flips it and sends it on every click.
        /// </summary>
        private bool ready = false;
        /// <summary>
        /// Player id of the room master. It is set from the room info and updated when a change
        /// marks a new master.
        /// </summary>
        private int masterId;

        protected override void InitComponent0()
        {
            startBtn.AddClickListener(() => { StartGame(); });
            backBtn.onClick.AddListener(() =>
            {
                // The leave request is sent, then the lobby closes without waiting for a reply.
                NetManager.WriteProto(ProtoMessageID.RoomLeaveReq, new EmptyReq());
                UIManager.GetInst().CloseUI(UIOutroType.None);
            });
            readyBtn.AddClickListener(ChangeReady);
        }

        /// <summary>
        /// A pooled lobby opened again starts unready, with empty seats that nobody may kick.
        /// </summary>
        public override void ResetStatus()
        {
            ready = false;
            foreach (var item in playerItems)
            {
                item.ChangeCanKick(false);
                item.ChangeToEmpty();
            }
        }

        public override void Init0(Dictionary<string, object> param)
        {
            RoomInfoNotify roomInfoNotify = param["roomInfoNotify"] as RoomInfoNotify;
            int playerId = (int)DataManager.GetInst().FindCacheData("playerId");
            masterId = roomInfoNotify.Info.MasterId;
            // Only the master sees the start button, which starts disabled until CheckAllReady
            // enables it.
            startBtn.gameObject.SetActive(roomInfoNotify.Info.MasterId == playerId);
            readyBtn.gameObject.SetActive(!(roomInfoNotify.Info.MasterId == playerId));
            startBtn.ChangeStatus(BtnStatus.Disable);

            foreach (var item in playerItems)
            {
                item.Init(param);
            }

            foreach (var player in roomInfoNotify.Info.PlayerInfos)
            {
                playerItems[player.Idx].SetPlayerInfo(Splendor.GamePlayerInfo.ParseProto(player), false);
                if (masterId == playerId)
                {
                    // Only the master's view marks seats as kickable, and the master's own seat
                    // never is.
                    playerItems[player.Idx].ChangeCanKick(roomInfoNotify.Info.MasterId != player.PlayerInfo.PlayerId);
                }
            }

            // A seat's kick click arrives as an event carrying its index, and that index is
            // forwarded in a kick request.
            EventManager.GetInst().ListenEvent(gameObject, SplendorGameEvent.ClickKickPlayer, kickParam =>
            {
                int idx = (int)kickParam["idx"];
                NetManager.WriteProto(ProtoMessageID.RoomKickReq, new RoomKickReq()
                {
                    Idx = idx
                });
            });

            EventManager.GetInst().ListenNetEvent(gameObject,
                ProtoMessageID.RoomChangeInfoNotify, RoomChangeInfo.Parser, PlayerInfoChange);
            EventManager.GetInst().ListenNetEvent(gameObject, ProtoMessageID.StartGameNotify, StartGameNotify.Parser,
                EnterGame);
        }

        private void EnterGame(IMessage msg)
        {
            StartGameNotify notify = (StartGameNotify)msg;
            GameInfo gameInfo = notify.GameInfo;
            List<Nice.Proto.GamePlayerInfo> playerList = new List<Nice.Proto.GamePlayerInfo>(gameInfo.Players.Values);
            LoadSceneManager.GetInst().LoadScene("GameScene", new Dictionary<string, object>()
            {
                { "playerInfos", playerList },
                { "gameType", GameType.Online },
            });
        }

        private void ChangeReady()
        {
            ready = !ready;
            // The button is relabelled for the new state; no reply is awaited.
            readyBtn.ChangeTxt(ready ? "取消准备" : "准备");
            NetManager.WriteProto(ProtoMessageID.RoomReadyReq, new RoomReadyReq()
            {
                Ready = ready,
            });
        }

        /// <summary>
        /// Start is enabled only when every seat reports ready and more than one seat holds a
        /// player. Example: if all seats are ready and two are occupied, actualPlayer is 2 and the
        /// button is highlighted; with one occupied seat it stays disabled.
        /// </summary>
        private void CheckAllReady()
        {
            bool enableStart = true;
            int actualPlayer = 0;
            foreach (var item in playerItems)
            {
                if (!item.IsReady())
                {
                    enableStart = false;
                    break;
                }

                if (item.HavePlayer)
                {
                    actualPlayer++;
                }
            }

            startBtn.ChangeStatus(enableStart && actualPlayer > 1 ? BtnStatus.Highlight : BtnStatus.Disable);
        }

        private void currentPlayerToMaster()
        {
            startBtn.gameObject.SetActive(true);
            readyBtn.gameObject.SetActive(false);
            CheckAllReady();
        }

        private void PlayerInfoChange(IMessage msg)
        {
            RoomChangeInfo changeInfo = msg as RoomChangeInfo;
            int idx = changeInfo.Idx;
            int changePlayerId = changeInfo.PlayerId;
            int playerId = (int)DataManager.GetInst().FindCacheData("playerId");
            // Types 1 and 3 place player info into a seat; any other type clears a seat.
            if (changeInfo.Type == 1 || changeInfo.Type == 3)
            {
                if (changeInfo.IsMaster)
                {
                    masterId = changeInfo.PlayerId;
                }

                playerItems[idx].SetPlayerInfo(Splendor.GamePlayerInfo.ParseProto(changeInfo.PlayerInfo), false);
                // A local master gets the master controls here, which also covers the local player
                // having just become master. The changed seat becomes kickable unless it holds the
                // master.
                if (masterId == playerId)
                {
                    currentPlayerToMaster();
                    playerItems[idx].ChangeCanKick(masterId != changeInfo.PlayerInfo.PlayerInfo.PlayerId);
                    // This player's own seat changed (e.g. made master): every other seat can be
                    // kicked.
                    if (changePlayerId == playerId)
                    {
                        for (int i = 0; i < playerItems.Count; i++)
                        {
                            playerItems[i].ChangeCanKick(i != idx);
                        }
                    }
                }
            }
            else
            {
                // A clearing change aimed at the local player means they were kicked, so a tip is
                // shown and the lobby closes.
                if (playerId == changePlayerId)
                {
                    UIManager.GetInst().ShowTipInfo("您被踢出房间.");
                    UIManager.GetInst().CloseUI(UIOutroType.None);
                }
                else
                {
                    playerItems[idx].ChangeToEmpty();
                }
            }

            // The check runs after every change; for non-masters the start button is hidden.
            CheckAllReady();
        }

        private void StartGame()
        {
            // The start request carries no data; the game begins when StartGameNotify arrives and
            // EnterGame runs.
            NetManager.WriteProto(ProtoMessageID.StartGameReq, new StartGameReq());
        }
    }
}
