/*
 * Reads each named DLL from the local download folder "Dlls/" plus the platform prefix and loads
 * it with Assembly.Load. A task finishes only inside the read callback.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Events;
using UnityEngine;
using Object = System.Object;

namespace Managers
{
    public class LoadCodeTaskList : CoroutineTaskList<string>
    {
        private string _platformPrefix;
         
        public LoadCodeTaskList(string platformPrefix, List<string> taskList, UnityAction callback)
            : base(taskList, callback)
        {
            _platformPrefix = platformPrefix;
        }

        protected override IEnumerator CoroutineExecute(string fileName)
        {
            yield return 0;
            // With the prefix "Android", file names are looked up under "Dlls/Android".
            listener.StartCoroutine(Util.FileUtil.GetLocalDownloadFileBytes("Dlls/" + _platformPrefix, 
                fileName,
                (fileBytes, payloads) =>
                {
                    System.Reflection.Assembly.Load(fileBytes);
                    Debug.Log("assembly load succ " + fileName);
                    OneTaskFinish();
                }
            ));
        }
    }
}
