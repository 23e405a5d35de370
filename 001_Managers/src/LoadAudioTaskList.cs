/*
 * Loads audio clips asynchronously and puts each one into AudioManager's cache. A task counts as
 * done only when the callback for its clip fires.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Managers
{
    public class LoadAudioTaskList : CoroutineTaskList<string>
    {
        public LoadAudioTaskList(List<string> taskList, UnityAction callback, int coroutineCount = 1) : base(taskList, callback, coroutineCount)
        {
        }

        protected override IEnumerator CoroutineExecute(string clipNameInfoStr)
        {
            yield return 0;
            // Null or empty entries are skipped but still counted as finished.
            if (string.IsNullOrEmpty(clipNameInfoStr))
            {
                OneTaskFinish();
                yield break;
            }
            
            // Each entry is split on commas into asset path and prefab name, e.g. "sfx.ab,Click"
            // gives path sfx.ab and name Click.
            string[] pathInfo = clipNameInfoStr.Split(',');
           
            string assetPath = pathInfo[0];
            string prefabName = pathInfo[1];
            
            listener.StartCoroutine(GameObjectManager.LoadAudioClipAsync(assetPath, prefabName, (AudioClip audio) =>
            {
                AudioManager.GetInst().PutAudioClipToCache(assetPath, prefabName, audio);
                OneTaskFinish();
            }));
        }
    }
}
