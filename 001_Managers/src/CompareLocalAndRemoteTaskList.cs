/*
 * Checks a list of files for hot updates by comparing each file's locally stored MD5 text with the
 * one on the resource server, and downloads the files whose texts differ. StartExecute first
 * probes the server status file; on success the base task list runs CoroutineExecute for each file
 * name, otherwise the whole list finishes at once. For each file, control passes through two
 * callbacks: the local MD5 read, then the remote fetch, which either starts a download or marks
 * the file done. A payload dictionary carries the file name and the local version across those
 * callbacks. DataChangeList collects every file whose download was started.
 */
using Configs;
using System.Collections;
using System.Collections.Generic;
using Managers;
using NiceFramework;
using UnityEngine;
using UnityEngine.Events;
using Util;

namespace Managers
{
    public class CompareLocalAndRemoteTaskList : CoroutineTaskList<string>
    {

        /// <summary>
        /// Holds the files found changed, in the order their downloads started, so callers can read
        /// it once the list has finished.
        /// </summary>
        public List<string> DataChangeList { get; set; } = new List<string>();

        private string _platformPrefix;
        private string _type;

        private string filePath;
        private string fileMd5Path;

        /// <summary>
        /// With prefix "Android" and type "GameRes", MD5s live under "GameResMd5s/Android" and
        /// files under "GameRess/Android". With no prefix the paths are just "GameResMd5s" and
        /// "GameRess".
        /// </summary>
        public CompareLocalAndRemoteTaskList(string platformPrefix, string type, List<string> taskList, UnityAction callback) : base(taskList, callback, 2)
        {
            _type = type;
            _platformPrefix = platformPrefix;
            if (!string.IsNullOrEmpty(platformPrefix))
            {
                fileMd5Path = _type + "Md5s/" + _platformPrefix;
                filePath = type + "s/" + _platformPrefix;
            }
            else
            {
                fileMd5Path = _type + "Md5s";
                filePath = type + "s";
            }
        }

        public override void StartExecute()
        {
            // If the status file can't be read, the list ends without checking a single file.
            listener.StartCoroutine(Util.HttpUtil.GetWebContent(GameConfig.RES_SERVER + "/serverStatus.txt", (bool res, string content, Dictionary<string, object> payload) =>
            {
                if (res)
                {
                    base.StartExecute();
                }
                else
                {
                    TaskFinish();
                }
            }, null));
        }

        protected override IEnumerator CoroutineExecute(string fileName)
        {
            yield return 0;
            LogUtil.Log("check hot update " + fileName, "HotUpdate");
            Dictionary<string, object> payload = new Dictionary<string, object>();
            // Later callbacks read the file name and local version from this dictionary, since
            // they get no other context.
            payload["fileName"] = fileName;
            listener.StartCoroutine(Util.FileUtil.GetLocalDownloadFileBytes(fileMd5Path, fileName + ".md5",
                CheckHotUpdateLocalFileCallback, payload));
        }

        void CheckHotUpdateLocalFileCallback(byte[] data, Dictionary<string, object> payloads)
        {
            string fileName = payloads["fileName"] as string;
            string localVersion = System.Text.Encoding.UTF8.GetString(data);
            LogUtil.Log(fileName + " localVersion:" + localVersion, "Default");
            payloads["localVersion"] = localVersion;
            listener.StartCoroutine(Util.HttpUtil.GetWebContent(GameConfig.RES_SERVER + "hotUpdate/" + fileMd5Path + "/" + fileName + ".md5", CheckHotUpdateRemoteFileCallback, payloads));
        }

        void CheckHotUpdateRemoteFileCallback(bool res, string version, Dictionary<string, object> payloads)
        {
            string fileName = payloads["fileName"] as string;
            string localVersion = payloads["localVersion"] as string;
            LogUtil.Log(fileName + " remote version " + version + ", localVersion " + localVersion, "Default");
            // The two texts must match exactly, so any difference, even in whitespace, counts as a
            // change. A failed remote fetch counts as unchanged.
            if (res && !localVersion.Equals(version))
            {
                DownloadFile(fileName);
            }
            else
            {
                OneTaskFinish();
            }
        }

        void DownloadFile(string fileName)
        {
            DataChangeList.Add(fileName);
            List<LoadingTask> taskList = new List<LoadingTask>();
            // For "mainmenu.ab" with the paths above, this saves to
            // "GameRess/Android/mainmenu.ab".
            taskList.Add(new DownloadTask(GameConfig.RES_SERVER + "hotUpdate/" + filePath + "/" + fileName, filePath + "/" + fileName));
            // The MD5 is downloaded beside the file, so the next check finds matching texts and
            // skips the file.
            taskList.Add(new DownloadTask(GameConfig.RES_SERVER + "hotUpdate/" + fileMd5Path + "/" + fileName + ".md5", fileMd5Path + "/" + fileName + ".md5"));
            GameManager.GetUIManager().StartLoading(DownloadFinish,taskList,"txt_res_update");
        }

        /// <summary>
        /// The file counts as done whatever the download result.
        /// </summary>
        void DownloadFinish(bool res)
        {
            OneTaskFinish();
        }

    }

}
