/*
 * Keeps asset bundles loaded with reference counts, builds objects from them and batches the
 * destruction of GameObjects. Bundles live in static dictionaries keyed by lower-cased path.
 * LoadAb adds a user, loads the file only when no live bundle exists and reports to a shared
 * AbTask, so LoadAbs can call back once the whole batch is done; ReleaseAb removes one user and
 * unloads at zero. The Create and Load helpers read from bundles that are already loaded, through
 * GetAb. DestroyGameObject strips tweens and event listeners, returns pooled objects to
 * ObjectPoolManager and queues the rest, which Update destroys a few at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using NiceFramework;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Managers
{
    public class GameObjectManager : IManager
    {
        /// <summary>
        /// Shared by all instances; a null value marks a released bundle that LoadAb must load
        /// again.
        /// </summary>
        private static Dictionary<string, AssetBundle> assets = new Dictionary<string, AssetBundle>();
        /// <summary>
        /// Per path, the number of LoadAb calls minus the number of ReleaseAb calls.
        /// </summary>
        private static Dictionary<string, int> assetRef = new Dictionary<string, int>();
        /// <summary>
        /// Paths whose file load is in progress; other LoadAb calls for the same path wait here one
        /// frame at a time.
        /// </summary>
        private HashSet<string> loadingAbs = new HashSet<string>();
        /// <summary>
        /// Objects waiting for Object.Destroy in Update, with the newest at the end.
        /// </summary>
        private static List<GameObject> needDestroyGameObjects = new List<GameObject>();

        public static GameObjectManager GetInst()
        {
            return GameManager.instance.GetManager<GameObjectManager>(typeof(GameObjectManager), true);
        }

        /// <summary>
        /// Waits one frame, then loads base.ab and reports pre-init as finished only once that load
        /// is done.
        /// </summary>
        public override IEnumerator PreInitialize0()
        {
            yield return null;
            GetInst().LoadAbs(new List<string>() {"base.ab"},
                () => { PreInitializeFinish(); });
        }

        public IEnumerator ReleaseAb(string assetPath)
        {
            // At zero the bundle is unloaded along with its loaded assets, and the dictionary slot
            // is set to null so a later LoadAb reloads it.
            assetPath = assetPath.ToLower();
            if (--assetRef[assetPath] == 0)
            {
                assets[assetPath].Unload(true);
                assets[assetPath] = null;
                var operation = Resources.UnloadUnusedAssets();
                while (!operation.isDone)
                {
                    yield return null;
                }
            }

            GameManager.GetEventManager().DispatchEvent(EventType.ReleaseAbFinish, null);
            Debug.Log("release ass num finish.");
        }

       
        public IEnumerator LoadAb(string assetPath, AbTask abTask)
        {
            assetPath = assetPath.ToLower();

            if (!assetRef.ContainsKey(assetPath))
            {
                assetRef[assetPath] = 0;
            }

            // Counted as soon as the bundle is requested, so each LoadAb must be matched by one
            // ReleaseAb before the bundle unloads.
            assetRef[assetPath]++;

            // A bundle that another batch is loading is waited for, not loaded a second time.
            while (loadingAbs.Contains(assetPath))
            {
                yield return null;
            }

            if (!assets.ContainsKey(assetPath) || assets[assetPath] == null)
            {
                assets[assetPath] = null;
                // The slot and the loading flag are set before the first yield, so a LoadAb for
                // the same path started meanwhile waits in the loop above.
                loadingAbs.Add(assetPath);
                string platformDir = "GameRess/Android";
                string assetBundlePath = Util.FileUtil.LocalDownloadFilePath(platformDir, assetPath);
                AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(assetBundlePath);
                yield return bundleLoadRequest;

                // assetBundle is null if the file failed to load; the slot then stays null and the
                // next LoadAb tries again.
                assets[assetPath] = bundleLoadRequest.assetBundle;
                loadingAbs.Remove(assetPath);
                Util.LogUtil.Log($"ab {assetBundlePath}/{assetPath} load finish... ", "GameObjectManager");
            }

            // This also runs for bundles that are already loaded; when nothing in the batch
            // yields, the callback runs inside LoadAbs itself.
            if (++abTask.FinishNum == abTask.TaskNum)
            {
                abTask.Callback();
            }
        }

        /// <summary>
        /// Example: LoadAbs(["a.ab", "b.ab"], cb) sets TaskNum to 2, each coroutine raises
        /// FinishNum, and the one that reaches 2 calls cb. An empty list starts no coroutine, so cb
        /// is never called.
        /// </summary>
        public void LoadAbs(List<string> paths, UnityAction callback)
        {
            AbTask abTask = new AbTask();
            abTask.TaskNum = paths.Count;
            abTask.Callback = callback;
            for (int i = 0; i < paths.Count; i++)
            {
                StartCoroutine(LoadAb(paths[i], abTask));
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a path that was never loaded and returns null for one
        /// that has been released.
        /// </summary>
        public static AssetBundle GetAb(string assetPath)
        {
            assetPath = assetPath.ToLower();
            return assets[assetPath];
        }

        public static IEnumerator CreateScriptableObjectInstance<T>(string assetPath, string prefabName,
            UnityAction<T> callback, string fileType = ".prefab") where T : ScriptableObject
        {
            Util.TimeRecorder timeRecorder = new Util.TimeRecorder(
                "GameObjectManager.CreateScriptableObjectInstance(" + assetPath + "." + prefabName + ")");
            assetPath = assetPath.ToLower();
            AssetBundle assetBundle = GetAb(assetPath);
            timeRecorder.PrintRecord();
            // Loaded asynchronously; the cast yields null if no asset of that name and type
            // exists, and the callback receives that null.
            AssetBundleRequest request = assetBundle.LoadAssetAsync<T>(prefabName);
            yield return new WaitUntil(() => request.isDone);
            T rawFile = request.asset as T;
            callback(rawFile);
            timeRecorder.RecordEnd();
        }

        public static GameObject DoCreateGameObjectInstance(string assetPath, string prefabName, GameObject parent)
        {
            assetPath = assetPath.ToLower();
            AssetBundle assetBundle = GetAb(assetPath);
            Util.LogUtil.Log($"assetBundle : {assetBundle} get success.", "GameObjectManager");
            // A synchronous load followed by a clone, so the bundle's own prefab is never placed
            // in the scene.
            GameObject prefab = assetBundle.LoadAsset<GameObject>(prefabName);
            GameObject instance;
            if (parent != null)
            {
                instance = Object.Instantiate(prefab, parent.transform);
            }
            else
            {
                instance = Object.Instantiate(prefab);
            }

            return instance;
        }

        public static T CreateGameObjectInstance<T>(string assetPath, string prefabName, GameObject parent)
            where T : Behaviour
        {
            return DoCreateGameObjectInstance(assetPath, prefabName, parent).GetComponent<T>();
        }

        public static AudioClip LoadAudioClip(string assetPath, string prefabName)
        {
            // Reading asset right after LoadAssetAsync makes Unity finish the load synchronously.
            return GetAb(assetPath).LoadAssetAsync<AudioClip>(prefabName).asset as AudioClip;
        }

        public static IEnumerator LoadAudioClipAsync(string assetPath, string prefabName,
            UnityAction<AudioClip> callback)
        {
            AssetBundle assetBundle = GetAb(assetPath);
            AssetBundleRequest request = assetBundle.LoadAssetAsync<AudioClip>(prefabName);
            // Polled once per frame until the request is done.
            while (!request.isDone)
            {
                yield return 0;
            }

            AudioClip res = request.asset as AudioClip;
            callback(res);
        }

        public static Sprite LoadSprite(string assetPath, string prefabName, string defaultImg = null)
        {
            try
            {
                // A name the bundle lacks loads null, which goes to the default image below.
                return GetAb(assetPath).LoadAssetAsync<Sprite>(prefabName).asset as Sprite
                       ?? throw new KeyNotFoundException(prefabName);
            }
            catch
            {
                // Any exception from the try leads here, not only a missing name. The default
                // image is looked up by name in the same bundle, and with no default the result is
                // null.
                if (defaultImg != null)
                    return GetAb(assetPath).LoadAssetAsync<Sprite>(defaultImg).asset as Sprite;

                return null;
            }
        }

        public static T LoadAsset<T>(string assetPath, string prefabName) where T : UnityEngine.Object
        {
            // Returns a clone of the asset, not the object held by the bundle.
            return Object.Instantiate((T) GetAb(assetPath).LoadAssetAsync<T>(prefabName).asset);
        }

        private static string FormatString(string input)
        {
            var trimmed = input.EndsWith(".ab", StringComparison.OrdinalIgnoreCase)
                ? input[..^3]
                : input;

            return trimmed.Length > 0 ? char.ToUpper(trimmed[0]) + trimmed[1..] : trimmed;
        }

        public static GameObject CreateGameObject(string name)
        {
            return new GameObject(name);
        }


        public static void DestroyGameObject(BaseUI.UIItem uiItem)
        {
            uiItem.DoDestroy();
            DestroyGameObject(uiItem.gameObject);
        }

        public static void DestroyGameObject(GameObject gameObject, bool destroyChild = false)
        {
            if (gameObject == null)
            {
                return;
            }

            // Tweens are killed and the object is hidden at once, before it is pooled or queued;
            // listeners are removed only from this object, not from its children.
            gameObject.transform.DOKill();
            gameObject.SetActive(false);
            EventManager.GetInst().UnlistenAllObjListener(gameObject);
            if (destroyChild)
            {
                // Pooled children are returned to their pools individually before the parent is
                // handled; the object's own marker is left to the release below.
                foreach (PoolGameObjectMarker marker in gameObject.GetComponentsInChildren<PoolGameObjectMarker>(true))
                {
                    if (marker.gameObject != gameObject)
                    {
                        DestroyGameObject(marker.gameObject);
                    }
                }
            }

            PoolGameObjectMarker _marker = null;
            if (gameObject.TryGetComponent(out _marker))
            {
                // Pooled objects go back to their pool instead of being destroyed.
                ObjectPoolManager.GetInst().ReleaseObject(_marker.PoolKey, _marker.PoolObj);
            }
            else
            {
                // Destroyed later by Update, at most 10 per round.
                needDestroyGameObjects.Add(gameObject);
            }
        }

        private float destroyTime = 1f;
        private float currentDestroyTime;
        private int destroyCount = 10;

        /// <summary>
        /// Once a second, destroys up to 10 queued objects, newest first.
        /// </summary>
        private void Update()
        {
            currentDestroyTime += Time.deltaTime;
            if (currentDestroyTime > destroyTime)
            {
                // Reset to zero rather than reduced by destroyTime, so a long frame never triggers
                // extra rounds.
                currentDestroyTime = 0;
                if (needDestroyGameObjects.Count > 0)
                {
                    // Walks from the end, so RemoveAt never shifts entries not yet visited.
                    // Example: 25 queued objects are destroyed over three rounds as 10, 10 and 5.
                    for (int i = needDestroyGameObjects.Count - 1, j = 0; i >= 0 && j < destroyCount; i--, j++)
                    {
                        GameObject gameObject = needDestroyGameObjects[i];
                        needDestroyGameObjects.RemoveAt(i);
                        Object.Destroy(gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shared counter for one LoadAbs batch: each finished LoadAb raises FinishNum, and the one
    /// that makes it equal TaskNum runs Callback.
    /// </summary>
    public class AbTask
    {
        public int TaskNum { get; set; }

        public int FinishNum { get; set; }

        public UnityAction Callback { get; set; }
    }
}
