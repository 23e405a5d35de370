/*
 * Runs HTTP GETs as coroutines, passing each URL through GameConfig.Local first, and reports
 * results through callbacks instead of throwing: text requests return a success flag with the body
 * or the error text, and downloads report progress and write the body to disk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace Util
{
    public static class HttpUtil
    {
        /// <summary>
        /// GETs the text at url and calls cb(ok, text, payload).
        /// </summary>
        public static IEnumerator GetWebContent(string url, UnityAction<bool, string, Dictionary<string, object>> cb, Dictionary<string, object> payload)
        {
            url = GameConfig.Local(url);
            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();
            bool ok = request.result == UnityWebRequest.Result.Success;
            if (!ok)
            {
                Debug.LogWarning($"[HttpUtil] {url}: {request.error}");
            }
            // On failure the string argument carries request.error instead of the body, so callers
            // must check ok before parsing it.
            cb?.Invoke(ok, ok ? request.downloadHandler.text : request.error, payload);
        }

        /// <summary>
        /// Downloads url to savePath, reporting progress 0..1, then calls finish(ok).
        /// </summary>
        public static IEnumerator DownloadFile(string url, string savePath, UnityAction<float> progress, UnityAction<bool> finish)
        {
            url = GameConfig.Local(url);
            UnityWebRequest request = UnityWebRequest.Get(url);
            var operation = request.SendWebRequest();
            // Progress is sampled once per frame while the request runs; the final value of 1 is
            // sent only on success.
            while (!operation.isDone)
            {
                progress?.Invoke(request.downloadProgress);
                yield return null;
            }
            bool ok = request.result == UnityWebRequest.Result.Success;
            if (ok)
            {
                progress?.Invoke(1);
                // A failed directory creation or write is logged and sets ok to false, so
                // finish(true) means the file was written.
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(savePath));
                    File.WriteAllBytes(savePath, request.downloadHandler.data);
                }
                catch (Exception e)
                {
                    Debug.LogWarning($"[HttpUtil] cannot write {savePath}: {e.Message}");
                    ok = false;
                }
            }
            else
            {
                Debug.LogWarning($"[HttpUtil] {url}: {request.error}");
            }
            finish?.Invoke(ok);
        }
    }
}
