/*
 * Drives the main menu. It shows the player's name, level and experience, spins decorative images
 * at random intervals, and opens the solo room, online, replay, settings and player-info screens.
 * Init0 stores the player info, hides the online button when offline or pushes a pending name and
 * avatar change when connected. It then either shows the start guide or asks the server whether
 * the player is still in a game. When no game is pending, experience queued as global events is
 * animated, raising the level as thresholds are crossed and saving the result. Reconnect and
 * offline events toggle the online button.
 */
using System.Collections.Generic;
using BaseUI;
using Configs;
using Managers;
using Nice.Proto;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Util;
using DG.Tweening;

namespace Splendor
{
    public class SplendorMainMenu : AbstractUI
    {
        [SerializeField] private TMP_Text nameTxt;
        [SerializeField] private TMP_Text lvTxt;
        [SerializeField] private TMP_Text expTxt;
        [SerializeField] private Slider expSlider;
        
        [SerializeField] private List<Image> eleImages;

        [SerializeField] private Button soloBtn;
        [SerializeField] private BaseBtn onlineBtn;
        [SerializeField] private BaseBtn replayBtn;
        [SerializeField] private BaseBtn settingsBtn;
        
        [SerializeField] private Transform playerInfo;
        [SerializeField] private Button infoPopupBtn;

        public TMP_Text GetLvTxt()
        {
            return lvTxt;
        }
        
        public Transform GetPlayerInfo()
        {
            return playerInfo;
        }

        private PlayerInfo playerInfoData;

        /// <summary>
        /// Seconds until the next spin burst. It starts at 5 and Update subtracts each frame's
        /// delta time.
        /// </summary>
        private float nextInterval = 5f;

        private void Update()
        {
            nextInterval -= Time.deltaTime;
            if (nextInterval <= 0)
            {
                // Between 1 and all of the images spin, because the int overload's upper bound is
                // exclusive.
                int spinCount = Random.Range(1, eleImages.Count + 1);
                for (int i = 0; i < spinCount; ++i)
                {
                    // The upper bound is exclusive: with 4 images and i=0 indexes 0 to 3 can be
                    // picked.
                    int idx = Random.Range(0, eleImages.Count - i);
                    eleImages[idx].transform.DORotate(new Vector3(0, 0, Random.Range(90, 360)), 1f);
                    nextInterval += Random.Range(0, 5f);
                    
                    // Each picked image is swapped to the end of the shrinking range, so one burst
                    // never spins the same image twice. With 4 images, i=1 picks only from indexes
                    // 0 to 2.
                    eleImages.Swap(idx, eleImages.Count - 1 - i);
                }

                // After a burst the timer restarts, so the next burst comes 2 seconds later.
                nextInterval = 2f;
            }
        }

        /// <summary>
        /// Adds exp to the cached player info in place. Each time exp reaches the current level's
        /// requirement, that requirement is subtracted and the level goes up, stopping at a level
        /// whose config exp is 0. For example, level 3 needing 100 with exp 80 and a gain of 50
        /// gives 130, then level 4 with 30 left. The animation receives the old and new level and
        /// exp, and the info is saved under key "0" even when nothing changed.
        /// </summary>
        public void AddExpAni(int exp)
        {
            var info = (PlayerInfo) DataManager.GetInst().FindCacheData("playerInfo");

            var currLvConfig = PlayerLvConfig.findById(info.Lv);
            // A config exp of 0 marks the top level, where no exp is added and no animation plays.
            if (currLvConfig.exp != 0)
            {
                var lastLv = info.Lv;
                var lastLvExp = info.Exp;
                
                info.Exp += exp;
                while (currLvConfig.exp != 0 && info.Exp >= currLvConfig.exp)
                {
                    info.Exp -= currLvConfig.exp;
                    info.Lv += 1;
                    currLvConfig = PlayerLvConfig.findById(info.Lv);
                }

                PlayAni(new ExpChangeAni(this, lastLv, info.Lv, lastLvExp, info.Exp, exp));
            }
            
            DataManager.GetInst().Save("0", info.BuildProto());
        }

        /// <summary>
        /// Shows the level and its progress. For example, exp 30 of 120 sets the slider to 0.25 and
        /// the text to "30/120".
        /// </summary>
        public void ShowExpInfo(int lv, int exp)
        {
            lvTxt.text = lv.ToString();
            expTxt.text = exp.ToString();

            var config = PlayerLvConfig.findById(lv);
            // Config exp 0 marks the top level, shown as a full slider and "Max"; returning here
            // also keeps the division below from dividing by zero.
            if (config.exp == 0)
            {
                expSlider.value = 1f;
                expTxt.text = "Max";
                return;
            }
            
            // Multiplying by 1f forces float division; integer division would give 0 for any exp
            // below the requirement.
            expSlider.value = exp * 1f / config.exp;
            expTxt.text = $"{exp}/{config.exp}";
        }

        protected override void InitComponent0()
        {
            soloBtn.onClick.AddListener(() =>
            {
                // The solo room receives the player info stored by Init0, which becomes slot 0.
                UIManager.GetInst().CreateUI<RoomGameUI>(new RoomGameUIFactory(), new Dictionary<string, object>
                {
                    {"playerInfo", playerInfoData}
                });
            });
            
            onlineBtn.AddClickListener(() =>
            {
                UIManager.GetInst().PushPopup<OnlineGamePopup>(new OnlineGamePopupFactory(), null, PopupAniType.None);
                
            });
            
            replayBtn.AddClickListener(() =>
            {
                UIManager.GetInst().PushPopup<ReplayPopup>(new ReplayPopupFactory(), null, PopupAniType.None);
                
            });
            
            settingsBtn.AddClickListener(() =>
            {
                UIManager.GetInst().PushPopup<SettingsPopup>(new SettingsPopupFactory(), null, PopupAniType.ZoomIn);
            });
            
            infoPopupBtn.onClick.AddListener(() =>
            {
                UIManager.GetInst().PushPopup<PlayerInfoPopup>(new PlayerInfoPopupFactory(), null, PopupAniType.Bottom);
            });
        }
        
        public override void Init0(Dictionary<string, object> param)
        {
            AudioManager.GetInst().PlaySound(SoundType.mainMenuBgm);
            
            playerInfoData = param["playerInfo"] as PlayerInfo;
            
            // Offline hides the online button; the ReconnectSucc listener registered at the end of
            // Init0 shows it again.
            if (!NetManager.Connected())
            {
                ChangeOnline(false);
            }
            else
            {
                // check data sync
                string needSync = DataManager.GetInst().GetLocalData("needSyncPlayerInfo");
                // When the "needSyncPlayerInfo" flag is "1", the current name and avatar are sent
                // with no reply handler. The flag is set to "0" straight after, so the request
                // goes out once.
                if (!string.IsNullOrEmpty(needSync) && needSync.Equals("1"))
                {
                    var changeReq = new ChangePlayerInfoReq
                    {
                        PlayerName = playerInfoData.PlayerName,
                        Avatar = playerInfoData.Avatar
                    };
                    NetManager.WriteProto(ProtoMessageID.ChangePlayerInfoReq, changeReq);
                    DataManager.GetInst().SetLocalData("needSyncPlayerInfo", "0");
                }
            }
            
            nameTxt.text = playerInfoData.PlayerName;
            ShowExpInfo(playerInfoData.Lv, playerInfoData.Exp);

            // listen event
            EventManager.GetInst().ListenEvent(gameObject, GameEventType.PlayerNameChanged, eventParam =>
            {
                string name = (string) eventParam["playerName"];
                nameTxt.text = name;
            });

            // The guide takes priority: while it is shown, both the in-game check and the exp poll
            // are skipped for this Init0.
            if (!ShowGuide())
            {
                CheckInGame(res =>
                {
                    if (res)
                    {
                        // directly enter
                        EnterOldRoom();
                    }
                    else
                    {
                        // Queued exp is animated only when the callback gets false, meaning
                        // offline or not in a game.
                        PollExp();
                    }
                });
            }
            
            // listen connect to server
            EventManager.GetInst().ListenEvent(this, GameEventType.ReconnectSucc, OnReconnectToServer);
            EventManager.GetInst().ListenEvent(this, GameEventType.Offline, OnOffline);
        }

        private void PollExp()
        {
            // A null result is skipped; otherwise each queued addExp entry is animated in order,
            // so several gains stack level-ups.
            var pollResults = GlobalEventManager.GetInst().PollLocalEvent(GlobalEventType.addExp);
            // for local create room
            if (pollResults != null)
            {
                foreach (var pollResult in pollResults)
                {
                    var exp = (int) pollResult["exp"];
                    AddExpAni(exp);
                }
            }
        }
        
        private void ChangeOnline(bool online)
        {
            onlineBtn.gameObject.SetActive(online);
        }
        
        /// <summary>
        /// Returns true after pushing the start guide popup whenever the local "guideFinish" value
        /// is anything but "1", a missing value included.
        /// </summary>
        private bool ShowGuide()
        {
            var guideFinishCode = DataManager.GetInst().GetLocalData("guideFinish");
            LogUtil.Log($"test localGUideId = {guideFinishCode}", nameof(SplendorMainMenu));
            
            var local = PlayerPrefs.GetString("guideFinish");
            LogUtil.Log($"test 2 localGUideId = {local}", nameof(SplendorMainMenu));
            
            if (!"1".Equals(guideFinishCode))
            {
                var _ = UIManager.GetInst().PushPopup<StartGuidePopup>(new StartGuidePopupFactory());
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Without a connection the callback runs at once with false. When connected, it asks the
        /// server: if the player is still in a game, the reconnect popup is pushed and the callback
        /// is not invoked, leaving the next step to that popup.
        /// </summary>
        private void CheckInGame(UnityAction<bool> callback)
        {
            if (NetManager.Connected())
            {
                NetManager.WriteProto(ProtoMessageID.MainMenuInfoReq, new EmptyReq(), msg =>
                {
                    var playerInfoResp = MainMenuInfoResp.Parser.ParseFrom(msg.MsgBody);
                    if (playerInfoResp.InGame)
                    {
                        var _ = UIManager.GetInst().PushPopup<ReconnectPopup>(new ReconnectPopupFactory());
                    }
                    else
                    {
                        callback.Invoke(false);
                    }
                });
            }
            else
            {
                callback.Invoke(false);
            }
        }
        
        /// <summary>
        /// Stops listening for RoomInfoNotify and then takes the first queued notification, if any,
        /// to open the online room. When none are queued, nothing opens.
        /// </summary>
        private void EnterOldRoom()
        {
            // remove listener
            GlobalEventManager.GetInst().UnlistenNetEvent(ProtoMessageID.RoomInfoNotify);
            var roomInfos = GlobalEventManager.GetInst().PollNetEvent(ProtoMessageID.RoomInfoNotify);
            if (roomInfos != null && roomInfos.Count > 0)
            {
                var roomInfoNotify = roomInfos[0] as RoomInfoNotify;
                
                UIManager.GetInst().CreateUI<OnlineGameUI>(new OnlineGameUIFactory(), new Dictionary<string, object>
                {
                    {"roomInfoNotify", roomInfoNotify}
                });
            }
        }
        
        private void OnReconnectToServer(Dictionary<string, object> param)
        {
            LogUtil.Log("OnReconnectToServer()...", nameof(SplendorMainMenu));
            ChangeOnline(true);
        }
        
        private void OnOffline(Dictionary<string, object> param)
        {
            LogUtil.Log("OnOffline()...", nameof(SplendorMainMenu));
            ChangeOnline(false);
        }
    }
}
