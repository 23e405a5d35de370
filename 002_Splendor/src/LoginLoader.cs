/*
 * Scene loader for login: once loading finishes, it logs each bundle name from RefAbs and opens
 * LoginUI with the Move intro. RefAbs lists six bundles, among them mainmenu.ab, which
 * LoginUIFactory names, and avatar.ab, which the avatar popup reads sprites from.
 */
using System.Collections.Generic;
using UnityEngine;
using Managers;
using BaseUI;
using UnityEngine.UI;
using Util;
using Nice.Proto;
using Google.Protobuf;
using static Managers.NetManager;

namespace Splendor
{
    public class LoginLoader : SceneLoader
    {
        protected override void OnLoadFinish0(Dictionary<string, object> param)
        {
            foreach (var name in RefAbs())
            {
                LogUtil.Log(name, "LoginLoader");
            }
            UIManager.GetInst().CreateUI<LoginUI>(new LoginUIFactory(), new Dictionary<string, object>(), UIIntroType.Move);
        }

        protected override List<string> RefAbs()
        {
            var l = new List<string>();
            l.Add("splendor.ab");
            l.Add("baseui.ab");
            l.Add("mainmenu.ab");
            l.Add("avatar.ab");
            l.Add("uiaudios.ab");
            l.Add("gameaudios.ab");
            return l;
        }
    }
}
