/*
 * Finds a data file by preferring a downloaded copy under persistentDataPath and falling back to
 * the shipped one under streamingAssetsPath, and reads it inside a coroutine for callers that run
 * it with StartCoroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

namespace Util
{
    /// <summary>
    /// Local files: the downloaded copy under persistentDataPath, else the shipped one under
    /// streamingAssetsPath.
    /// </summary>
    public static class FileUtil
    {
        public static string LocalDownloadFilePath(string dir, string fileName)
        {
            string downloaded = Path.Combine(Application.persistentDataPath, dir, fileName);
            // The fallback path is returned without checking that it exists, so callers must
            // handle a missing file.
            return File.Exists(downloaded) ? downloaded : Path.Combine(Application.streamingAssetsPath, dir, fileName);
        }

        /// <summary>
        /// cb runs synchronously on the coroutine's first step, before yield break; a missing file
        /// gives cb an empty array, not null, along with the caller's payload unchanged.
        /// </summary>
        public static IEnumerator GetLocalDownloadFileBytes(string dir, string fileName, UnityAction<byte[], Dictionary<string, object>> cb, Dictionary<string, object> payload = null)
        {
            string path = LocalDownloadFilePath(dir, fileName);
            byte[] bytes;
            if (File.Exists(path))
            {
                bytes = File.ReadAllBytes(path);
            }
            else
            {
                Debug.LogWarning($"[FileUtil] no local file {path}");
                bytes = new byte[0];
            }
            cb?.Invoke(bytes, payload);
            yield break;
        }

        /// <summary>
        /// The file:// URL of a file shipped under streamingAssetsPath.
        /// </summary>
        public static string GetWebRequestPath(string relativePath)
        {
            return new Uri(Path.GetFullPath(Path.Combine(Application.streamingAssetsPath, relativePath))).AbsoluteUri;
        }
    }
}
