/*
 * Defines units of work that a loading screen runs. The base class carries a progress callback, a
 * finish callback, an OnStart hook and the LoadFinish flag. StartTask runs the subclass's
 * StartTask0 before OnStart. DownloadTask reports a network download. EventLoadingTask waits for
 * given counts of events. AbLoadingTask loads each asset bundle separately and counts the
 * completions.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using Util;

namespace Managers
{
    public class LoadingTask
    {
        public bool LoadFinish;
        protected float progress;
        public UnityAction<float> progressNotify;
        public UnityAction<bool> finishCallback;
        public UnityAction OnStart;
        public void StartTask()
        {
            // StartTask0 runs before OnStart, so listeners are registered before OnStart starts
            // the work they wait for.
            StartTask0();
            OnStart?.Invoke();
        }

        protected virtual void StartTask0()
        {
            
        }
    }

    public class DownloadTask:LoadingTask
    {

        private string url;
        private string savePath;

        public DownloadTask(string url,string savePath)
        {
            this.url = url;
            this.savePath = savePath;
        }
        protected override void StartTask0()
        {
            // savePath is relative to Application.persistentDataPath.
            string fullSavePath = Path.Combine(Application.persistentDataPath, savePath);
            GameManager.GetNetManager().StartDownload(url, fullSavePath,ProgressChange, DownloadFinish);
        }

        public void ProgressChange(float progress)
        {
            // progressNotify is invoked without a null check, so it must be attached before the
            // task starts.
            progressNotify.Invoke(progress);
        }

        public void DownloadFinish(bool result)
        {
            LogUtil.Log($"url {url}, savePath {savePath}, res {result}","DownloadTask");
            // Progress is reported as 1 even when the download failed, and the result goes to
            // finishCallback.
            progressNotify.Invoke(1);
            if (finishCallback != null)
            {
                finishCallback.Invoke(result);
            }
            LoadFinish = true;
        }
    }

    public class EventLoadingTask : LoadingTask
    {
        private Dictionary<int, int> listenEventCount;
        /// <summary>
        /// Holds the remaining count per event. It is a separate copy, so listenEventCount keeps
        /// the original totals needed for progress.
        /// </summary>
        private Dictionary<int, int> finishEventCount = new Dictionary<int, int>();
        private GameObject gameObject;
        public EventLoadingTask(Dictionary<int,int> listenEventCount)
        {
            this.listenEventCount = listenEventCount;
            foreach (int key in listenEventCount.Keys)
            {
                finishEventCount[key] = listenEventCount[key];
            }
        }
        
        protected override void StartTask0()
        {
            gameObject = new GameObject("EventLoadingTaskListener");
            foreach (int key in listenEventCount.Keys)
            {
                
                // All event types share one listener object and the OnEvent handler.
                GameManager.GetEventManager().ListenEvent(gameObject,key,OnEvent);
            }
        }

        public void OnEvent(Dictionary<string,object> param)
        {
            // The handler reads the type from the message's "eventType" entry, which must be an
            // int.
            int eventType = (int) param["eventType"];
            finishEventCount[eventType] -= 1;
            LogUtil.Log($"{eventType} rest {finishEventCount[eventType]}","EventLoadingTask");
            if (finishEventCount[eventType] == 0)
            {
                // The listener for a type is removed once its count reaches zero, so later events
                // of that type are not counted.
                GameManager.GetEventManager().UnlistenEvent(gameObject,eventType);
            }
           
            int total = 0, sum = 0;
            foreach (int val in listenEventCount.Values)
            {
                total += val;
            }
            foreach (int val in finishEventCount.Values)
            {
                sum += val;
            }
            // Waiting for {A:2, B:1} gives total 3. After one A the remaining sum is 2, so
            // progress is (3-2)/3, about 0.33.
            progress =(total-sum)*1f/ total;
            progressNotify.Invoke(progress);
            
            bool loadFinish = true;
            foreach (int val in finishEventCount.Values)
            {
                if (val != 0)
                {
                    loadFinish = false;
                    break;
                }
            }

            if (loadFinish)
            {
                if (finishCallback != null)
                {
                    finishCallback.Invoke(true);
                }
                GameObjectManager.DestroyGameObject(gameObject);
                LoadFinish = true;
            }
        }
    }
    public class AbLoadingTask:LoadingTask
    {
        private List<string> abList;
        private int finishNum;
        public AbLoadingTask(List<string> abList)
        {
            this.abList = abList;
        }

        protected override void StartTask0()
        {
            foreach (string ab in abList)
            {
                LogUtil.Log("load ab "+ab,"LoadingTask");
                // Each bundle is loaded in its own call so that each completion advances progress
                // separately.
                GameObjectManager.GetInst().LoadAbs(new List<string>{ab}, LoadFinishFinishCallback);
            }
        }

        private void LoadFinishFinishCallback()
        {
            finishNum++;
            // With 4 bundles the third completion reports 0.75, and the fourth sets LoadFinish and
            // reports success.
            progressNotify.Invoke(finishNum * 1f / abList.Count);
            if (finishNum == abList.Count)
            {
                LoadFinish = true;
                if (finishCallback != null)
                {
                    finishCallback.Invoke(true);
                }
            }
        }
    }
}
