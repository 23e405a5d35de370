/*
 * Downloads each named asset with an HTTP GET, one at a time, and hands the bytes of each
 * successful response to HotUpdateManager under the asset's name.
 */
using System;
using System.Collections.Generic;
using System.Collections;


using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;
using Util;

namespace Managers
{
    public class DownLoadAssetsTaskList : CoroutineTaskList<string>
    {
        public DownLoadAssetsTaskList(List<string> taskList, UnityEngine.Events.UnityAction callback)
            : base(taskList, callback)
        {
            
        }

        protected override IEnumerator CoroutineExecute(string asset)
        {
            string path = FileUtil.GetWebRequestPath(asset);
            UnityWebRequest www = UnityWebRequest.Get(path);
            yield return www.SendWebRequest();
            // A failed request stores nothing but still finishes its task, so one failure does not
            // stall the list.
            if (www.result == UnityWebRequest.Result.Success)
            {
                byte[] bundleBytes = www.downloadHandler.data;
                HotUpdateManager.SetAssetDatas(asset, bundleBytes);

            }
            Debug.Log("load aot " + asset + " " + www.result);
            OneTaskFinish();
        }
    }
}
