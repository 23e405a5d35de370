/*
 * Holds back initialization until the listed asset bundles have been checked against the resource
 * server and any changed ones downloaded. Initialize0 passes a copy of hotupdateRes to
 * CompareLocalAndRemoteTaskList with the "GameRes" type and the Android prefix. InitializeFinish
 * runs only when that list calls back.
 */
using System.Collections;
using System.Collections.Generic;
using Configs;
using NiceFramework;
using UnityEngine;
using UnityEngine.Events;
using Util;
using static Managers.EventManager;

namespace Managers
{
    public class ResourceUpdateManager : IManager
    {

        static string platformPrefix = "Android";
        int checkFinishNum;

        List<string> needDownloadRes = new List<string>();

        public static List<string> hotupdateRes = new List<string>{
            "splendor.ab","mainmenu.ab","avatar.ab","guide.ab","gameaudios.ab","uiaudios.ab"
        };

        public override IEnumerator Initialize0()
        {
            yield return null;
            // Passes a copy, so the static list stays untouched whatever the task list does with
            // its own.
            List<string> checkFiles = new List<string>(hotupdateRes);
            new CompareLocalAndRemoteTaskList(platformPrefix, "GameRes", checkFiles, ResLoadFinish).StartExecute();
        }

        private void ResLoadFinish()
        {
            InitializeFinish();
        }

    }
}
