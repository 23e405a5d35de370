/*
 * Wraps the TapTap SDK for startup, login and anti-addiction checks. Initialize0 initializes the
 * SDK and then anti-addiction, one frame apart, before reporting the manager ready. The async
 * methods return the SDK's results: whether a current user exists, the profile's open id and name,
 * and whether TapTap login succeeded. Anti-addiction results arrive through the SDK callback,
 * which is turned into an AntiAddictionFinish event carrying code and errorMsg. AntiAddiction
 * listens for that event to run the caller's callback.
 */
using LeanCloud.Storage;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using TapTap.AntiAddiction;
using TapTap.AntiAddiction.Model;
using TapTap.Bootstrap;
using TapTap.Common;
using TapTap.Login;
using UnityEngine;
using UnityEngine.Events;
using Util;

namespace Managers
{

    public class TapTapManager : IManager
    {
        public override IEnumerator Initialize0()
        {
            yield return 0;
            TapBootstrap.Init(new TapConfig.Builder()
                .ClientID("YOUR_CLIENT_ID")
                .ClientToken("YOUR_CLIENT_TOKEN")
                .ServerURL("https://your-server.example")
                .RegionType(RegionType.CN)
                .ConfigBuilder());
            yield return 0;
            InitializeAntiAddiction();
            yield return 0;
            InitializeFinish();
        }

        /// <summary>
        /// Returns true when TDSUser.GetCurrent gives a user, and false when it gives null.
        /// </summary>
        public async Task<bool> CheckLoginStatus()
        {
            TDSUser user = await TDSUser.GetCurrent();
            LoginTapUserInfo loginTapUserInfo = new LoginTapUserInfo();
            loginTapUserInfo.Result = user != null;
            if(loginTapUserInfo.Result)
            {
                loginTapUserInfo.Avatar = user["avatar"].ToString();
                loginTapUserInfo.Nickname = user["nickname"].ToString();
                loginTapUserInfo.OpenId = user.ObjectId;
            }
            return user != null;
        }

        public async Task<Tuple2<string,string>> GetProfile()
        {
            Profile profile = await TapLogin.FetchProfile();
            // The tuple holds the open id first, then the name.
            return new Tuple2<string, string>(profile.openid, profile.name);
        }

        public async Task Logout()
        {
            await TDSUser.Logout();
        }

        /// <summary>
        /// Any exception from the login is logged and turned into false instead of being rethrown.
        /// </summary>
        public async Task<bool> Login()
        {
            try
            {
                TDSUser user = await TDSUser.LoginWithTapTap();
                return true;
            }
            catch(System.Exception e)
            {
                Debug.Log(e.Message);
                return false;
            }
        }

        public void InitializeAntiAddiction()
        {
            AntiAddictionConfig config = new AntiAddictionConfig
            {
                gameId = "YOUR_CLIENT_ID", //fill your own game id
                showSwitchAccount = false
            };
            // Turns the SDK callback into an event, so AntiAddiction can wait for the result by
            // listening.
            System.Action<int, string> callback = (code, errorMsg) =>
            {
                GameManager.GetEventManager().DispatchEvent(GameEventType.AntiAddictionFinish,
                    GameUtil.Hash("code", code, "errorMsg", errorMsg));
            };
            AntiAddictionUIKit.Init(config, callback);
            TapTapAntiAddictionManager.AntiAddictionConfig.gameId = "YOUR_CLIENT_ID";

        }

        public void AntiAddiction(string userIdentifier, UnityAction callback)
        {
            // Every callback result comes in through AntiAddictionFinish; code 9002 restarts the check and
            // registers another listener.
            GameManager.GetEventManager().ListenEvent(gameObject, GameEventType.AntiAddictionFinish, delegate (Dictionary<string, object> param)
            {
                Debug.Log("anti " + (param["code"]?.ToString()) + " " + param["errorMsg"]?.ToString());
                // The callback above boxes the code as an int, so this cast unboxes it directly.
                if ((int)param["code"] == 9002)
                {
                    AntiAddiction(userIdentifier, callback);
                    return;
                }
                callback();
            }, -1, null, Configs.ExecutePriority.Normal);
            // The listener was registered first, so it is in place before the check starts.
            AntiAddictionUIKit.Startup(userIdentifier, true);
        }
    }

    /// <summary>
    /// Holds a TapTap user's login result, open id, avatar and nickname.
    /// </summary>
    public class LoginTapUserInfo
    {
        public bool Result { get; set; }

        public string OpenId { get; set; }

        public string Avatar { get; set; }

        public string Nickname { get; set; }
    }

}
