/*
 * For each AOT DLL name, reads its bytes from StreamingAssets and registers them with HybridCLR's
 * LoadMetadataForAOTAssembly in SuperSet mode, one DLL at a time.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
using Util;
using HybridCLR;

namespace Managers
{
    public class LoadMetadataForAOTTaskList : CoroutineTaskList<string>
    {
        public LoadMetadataForAOTTaskList(List<string> taskList, UnityEngine.Events.UnityAction callback)
            : base(taskList, callback)
        {
        }

        protected override IEnumerator CoroutineExecute(string aotDllName)
        {
            /// 注意，补充元数据是给AOT dll补充元数据，而不是给热更新dll补充元数据。
            /// 热更新dll不缺元数据，不需要补充，如果调用LoadMetadataForAOTAssembly会返回错误
            HomologousImageMode mode = HomologousImageMode.SuperSet;
            LoadImageErrorCode err = RuntimeApi.LoadMetadataForAOTAssembly(HotUpdateManager.ReadBytesFromStreamingAssets(aotDllName), mode);
            // The error code is only logged, and the list moves on whatever its value is.
            LogUtil.Log(aotDllName + " aot " + err, "HotUpdateManager");
            yield return 0;
            OneTaskFinish();
        }
     }
}
