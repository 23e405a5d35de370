/*
 * Runs the TapTap login and hands the player on to the main menu. Init0 wires the button and, if
 * TapTapManager already reports a login, finishes at once; otherwise a click waits 0.2 seconds,
 * checks again and asks TapTapManager to log in. LoginFinish reads the profile and passes the open
 * id to AntiAddiction, whose callback calls LoginSucc. LoginSucc registers with the server when
 * connected, and ToMainMenuScene then loads the player record under key "0" with a default, caches
 * it and opens SplendorMainMenu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Managers;
using BaseUI;
using Util;
using Google.Protobuf;
using Nice.Proto;
using static Managers.NetManager;
using System.Threading.Tasks;

namespace Splendor
{
    public class LoginUI : AbstractUI
    {
        [SerializeField] private Button loginBtn;
        /// <summary>
        /// Set by LoginSucc and read by ToMainMenuScene as the default player's name.
        /// </summary>
        private string playerName;
        public override async void Init0(Dictionary<string, object> param)
        {
            loginBtn.onClick.AddListener(StartLogin);
            // Awaited, not blocked on: the platform's answer comes back on the main thread.
            if (await IsLogined())
            {
                LoginFinish();
            }
        }

        public IEnumerator CheckLoginStatus()
        {
            yield return new WaitForSeconds(0.2f);
            CheckLogin();
        }

        private async Task<bool> IsLogined()
        {
            var tapManager = GameManager.instance.GetManager<TapTapManager>(typeof(TapTapManager));
            return await tapManager.CheckLoginStatus();
        }

        public async void CheckLogin()
        {
            // A login is attempted only when the status check returns false; LoginFinish runs
            // after either path succeeds, and nothing happens if Login returns false.
            var tapManager = GameManager.instance.GetManager<TapTapManager>(typeof(TapTapManager));
            if (await tapManager.CheckLoginStatus())
            {
                LoginFinish();
            } else if (await tapManager.Login())
            {
                LoginFinish();
            }
        }

        

        public void StartLogin()
        {
            StartCoroutine(CheckLoginStatus());
        }

        public async void LoginFinish() 
        {
            var tapManager = GameManager.instance.GetManager<TapTapManager>(typeof(TapTapManager));
            var profileTask = tapManager.GetProfile();
            await profileTask;
            // Tuple2 field a is the open id and b the player name.
            Tuple2<string, string> profile = profileTask.Result;
            var openId = profile.a;
            var playerName = profile.b;
            Debug.Log("openIdTask : " + openId);
            tapManager.AntiAddiction(openId, () => {
                LoginSucc(playerName);
            });
        }

        private void LoginSucc(string playerName)
        {
            this.playerName = playerName;
            // The id stored from the previous server reply is sent back, and the new reply's
            // PlayerId overwrites it for the next login.
            int guestPlayerId = DataManager.GetInst().GetLocalDataInt("guestPlayerId");
            if (NetManager.Connected())
            {
                NetManager.WriteProto(ProtoMessageID.TapLoginReq, new TapLoginReq {                 
                    PlayerId = guestPlayerId,
                    Name = playerName
                }, (msg) => {
                    var resp = TapLoginResp.Parser.ParseFrom(msg.MsgBody);
                    DataManager.GetInst().SetLocalDataInt("guestPlayerId", resp.PlayerId);
                    ToMainMenuScene(resp.PlayerId);
                });
            } else
            {
                // Offline, 0 stands for no server id; ToMainMenuScene then keeps the stored id.
                ToMainMenuScene(0);
            }
        }

        private void ToMainMenuScene(int playerId)
        {
            var defaultPlayer = new Nice.Proto.PlayerInfo
            {
                PlayerId = playerId,
                PlayerName = playerName,
                Avatar = "Avatar_" + UnityEngine.Random.Range(1, 3),
                Lv = 1,
                Exp = 0,
                GuideId = 0
            };
            UIManager.GetInst().CloseUI(UIOutroType.Move);
            var playerInfo = DataManager.GetInst().Load(
                "0", 
                typeof(Nice.Proto.PlayerInfo), 
                Nice.Proto.PlayerInfo.Parser, 
                defaultPlayer,
                false);
            // Saves only when the server gave a new id: a stored 0 with server id 57 sets and
            // saves 57, while an offline 0 or an equal id leaves the record untouched.
            if (playerId != 0 && playerId != playerInfo.PlayerId)
            {
                playerInfo.PlayerId = playerId;
                DataManager.GetInst().Save(playerInfo);
            }
            var playerInfoData = Splendor.PlayerInfo.ParseProto(playerInfo);
            DataManager.GetInst().PutCacheData("playerInfo", playerInfoData);
            DataManager.GetInst().PutCacheData("playerId", playerInfoData.PlayerId);
            UIManager.GetInst().CreateUI<SplendorMainMenu>(new SplendorMainMenuFactory(), new Dictionary<string, object> { { "playerInfo", playerInfoData } }, UIIntroType.Move);
        }
    }
}
