/*
 * Loads the code assemblies at startup as a chain of callbacks. Initialize0 downloads the
 * Managers, Utils and AOT metadata dlls, then the same list is loaded as AOT metadata, then
 * CheckHotUpdate compares the hot-update dlls with remote copies when online. Finally LoadCode
 * loads them, and InitializeFinish is reported only at the end of this chain. The static
 * s_assetDatas map caches file bytes by name for other code through SetAssetDatas and
 * ReadBytesFromStreamingAssets.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Events;
using Util;

namespace Managers
{
    public class LoadAssemblyTask
    {
        /// <summary>
        /// The callback fires when FinishNum, counted up by LoadBytes, reaches TaskNum.
        /// </summary>
        public int TaskNum { get; set; }
        public int FinishNum { get; set; }
        public UnityAction Callback { get; set; }
    }

    public class VersionDTO
    {
        public List<string> dlls { get; set; }
        public int version { get; set; }
        public List<string> resources { get; set; }
    }

    public class HotUpdateManager:IManager
    {
        /// <summary>
        /// Every dll path is built as "Dlls/" + platformPrefix + "/...", so this single value
        /// selects the folder.
        /// </summary>
        private static string platformPrefix = "Android";

        public static List<string> hotupdateDlls = new List<string>
        {
            "Splendor.dll.bytes"
        };

        private static List<string> AOTMetaAssemblyFiles { get; } = new List<string>()
        {
            "Dlls/" + platformPrefix + "/mscorlib.dll.bytes",
            "Dlls/" + platformPrefix + "/System.dll.bytes",
            "Dlls/" + platformPrefix + "/System.Core.dll.bytes",
        };
        public override IEnumerator Initialize0()
        {
            yield return null;
            DownLoadAssets();
        }

        private void DownLoadAssets()
        {
           
            List <string> tasks = new List<string>();
            tasks.Add("Dlls/"+platformPrefix +"/Managers.dll.bytes");
            tasks.Add("Dlls/"+platformPrefix +"/Utils.dll.bytes");
            tasks.AddRange(AOTMetaAssemblyFiles);
            DownLoadAssetsTaskList taskList = new DownLoadAssetsTaskList(tasks, LoadMetadataForAOTAssemblies);
            taskList.StartExecute();
        }

        private void LoadMetadataForAOTAssemblies()
        {
            List <string> tasks = new List<string>();
            tasks.Add("Dlls/"+platformPrefix +"/Managers.dll.bytes");
            tasks.Add("Dlls/"+platformPrefix +"/Utils.dll.bytes");
            tasks.AddRange(AOTMetaAssemblyFiles);
            // The list is the same as in DownLoadAssets, so metadata is loaded for exactly the
            // files just downloaded.
            LoadMetadataForAOTTaskList taskList = new LoadMetadataForAOTTaskList(tasks, CheckHotUpdate);
            taskList.StartExecute();
        }
        
        public void CheckHotUpdate()
        {
            // When offline, the remote comparison is skipped and the local dlls are loaded
            // directly.
            if (!GameManager.instance.IsOnline())
            {
                LoadCode();
                return;
            }
            // The task list receives a copy, not the static hotupdateDlls list itself.
            List<string> dlls = new List<string>();
            foreach (var dll in hotupdateDlls)
            {
                dlls.Add(dll);
            }

            CompareLocalAndRemoteTaskList tasks = new CompareLocalAndRemoteTaskList(platformPrefix, "Dll", dlls, LoadCode);
            tasks.StartExecute();
        }

        public IEnumerator LoadBytes(string fileName, LoadAssemblyTask task)
        {
            yield return 0;
            // The local function captures fileName and task. With TaskNum 3, the callback runs
            // after the third assembly has loaded.
            void onFinish(byte[] fileBytes, Dictionary<string, object> payloads)
            {
                Assembly.Load(fileBytes);
                Debug.Log("assembly load succ "+fileName);
                if (++task.FinishNum == task.TaskNum)
                {
                    task.Callback.Invoke();
                }
            }
            StartCoroutine(FileUtil.GetLocalDownloadFileBytes("Dlls/"+platformPrefix, fileName, onFinish ));
        }

        public void LoadCode()
        {
            DoLoadCode();
        }

        private void DoLoadCode()
        {
            List<string> list=new List<string>(hotupdateDlls);
            LogUtil.Log($"need load dll count {list.Count}","HotUpdateManager");
            
            // InitializeFinish is the completion callback, so the manager reports itself
            // initialized only after the code has loaded.
            LoadCodeTaskList tasks = new LoadCodeTaskList(platformPrefix, list, InitializeFinish);
            tasks.StartExecute();
        }
        
        private static Dictionary<string, byte[]> s_assetDatas = new Dictionary<string, byte[]>();

        public static byte[] ReadBytesFromStreamingAssets(string dllName)
        {
            // The indexer throws KeyNotFoundException for a name that was never stored with
            // SetAssetDatas.
            return s_assetDatas[dllName];
        }


        public static void SetAssetDatas(string key,byte[] val)
        {
            // Storing the same key again overwrites its bytes.
            s_assetDatas[key] = val;
        }
    }
}
