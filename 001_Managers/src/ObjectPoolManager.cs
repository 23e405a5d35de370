/*
 * Reuses pooled GameObjects and audio sources instead of creating them again, with one Unity
 * ObjectPool per string key. GetObject and CreateGameObjectInstance hand out GameObject wrappers
 * that callers give back through ReleaseObject. Audio sources are released by a timed sweep
 * instead: each one taken is recorded in the list currently in use. Once per second, Update checks
 * up to ten entries of the other list, releasing those that can be released and carrying the rest
 * over. When the checked list is finished, it is cleared and the two lists swap roles, so an
 * object still playing is checked again every round until it can go back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;
using NiceFramework;
using Util;

namespace Managers
{
    public class ObjectPoolManager : IManager
    {
        /// <summary>
        /// Keys are built from asset path and prefab name. Audio sources and GameObjects from
        /// CreateGameObjectInstance get a type prefix, so the same asset gets a separate pool for
        /// each use.
        /// </summary>
        Dictionary<string, ObjectPool<PoolableObject>> poolDic = new Dictionary<string, ObjectPool<PoolableObject>>(); // 池字典

        Queue<PoolableObject> releaseQueue = new Queue<PoolableObject>(); // 释放队列

        /// <summary>
        /// Two lists used in turn: one collects objects taken or carried over, while the sweep
        /// checks the other.
        /// </summary>
        List<ResourcePoolableObject>[] cacheObject = new List<ResourcePoolableObject>[2]{ // 缓存两次检测区间的未达标对象
            new List<ResourcePoolableObject>(),
            new List<ResourcePoolableObject>()
        };

        const float checkInterval = 1f; // 每次检测的间隔
        int oneTimeCheckNum = 10; // 每帧最多检测的对象数
        int useCacheIdx; // 当前使用的缓存下标
        /// <summary>
        /// Marks the position in the list under check, so one pass resumes where the last one
        /// stopped.
        /// </summary>
        int cacheChecker; // 缓存列表的释放状态检测游标

        float nextCheckTime; // 下一次检测的时间


        public override IEnumerator PreInitialize0()
        {
            useCacheIdx = 0;
            cacheChecker = 0;
            return base.PreInitialize0();
        }

        public T GetObject<T>(string assetPath, string prefabName) where T : PoolableObject
        {

            // This key has no type prefix, so this pool is separate from the one
            // CreateGameObjectInstance uses for the same asset.
            string key = assetPath + "/" + prefabName;

            if (!poolDic.ContainsKey(key))
            {
                poolDic[key] = new ObjectPool<PoolableObject>(() =>
                {
                    return new GameObjectPoolableObject(key, GameObjectManager.DoCreateGameObjectInstance(assetPath, prefabName, null));
                });
            }
            return (T)poolDic[key].Get();
        }

        public void ReleaseObject(string key, PoolableObject obj)
        {
            // A pool must already exist for the key, or the dictionary lookup throws.
            poolDic[key].Release(obj);
            obj.OnRelease(transform);
            LogUtil.Log("release obj " + key, "ObjectPoolManager");
        }

        public static string BuildObjectKey(string assetPath, string prefabName, string objectType)
        {
            return objectType + "/" + assetPath + "/" + prefabName;
        }



        public AudioSource GetAudio(string assetPath, string prefabName, GameObject parent)
        {
            string key = BuildObjectKey(assetPath, prefabName, nameof(AudioSource));
            if (!poolDic.ContainsKey(key))
            {
                // Only audio sources enter the sweep lists (pooled GameObjects must be released
                // explicitly); each one taken, new or reused, enters them, so the sweep releases it
                // again once it stops playing.
                poolDic[key] = new ObjectPool<PoolableObject>(() =>
                {
                    return CreateAudioSource(assetPath, prefabName, key);
                }, obj => GetUseCache().Add((ResourcePoolableObject)obj));
            }

            AudioSource audioSource = poolDic[key].Get().GetHolder<AudioSource>();
            audioSource.transform.SetParent(parent.transform);
            audioSource.transform.localPosition = Vector3.zero;
            return audioSource;

        }

        public T CreateGameObjectInstance<T>(string assetPath, string prefabName, GameObject parent) where T : Behaviour
        {
            string key = BuildObjectKey(assetPath, prefabName, nameof(GameObject));
            if (!poolDic.ContainsKey(key))
            {
                poolDic[key] = new ObjectPool<PoolableObject>(() =>
                {
                    // The factory keeps the parent from the first call that created the pool.
                    // Later callers' parents are applied by OnCreate below.
                    return CreatePoolGameObject<T>(assetPath, prefabName, key, parent);
                });
            }
            PoolableObject poolableGameObject = poolDic[key].Get();
            poolableGameObject.OnCreate(parent.transform);
            return poolableGameObject.GetHolder<T>();
        }

        GameObjectPoolableObject CreatePoolGameObject<T>(string assetPath, string prefabName, string poolKey, GameObject parent) where T : Behaviour
        {
            T instance = GameObjectManager.CreateGameObjectInstance<T>(assetPath, prefabName, parent);
            GameObjectPoolableObject poolableGameObject = new GameObjectPoolableObject(poolKey, instance.gameObject);
            LogUtil.Log("new object created " + poolKey, "ObjectPoolManager");
            return poolableGameObject;
        }

        AudioSourcePoolableObject CreateAudioSource(string assetPath, string prefabName, string poolKey)
        {
            AudioSource audioSource = GameObjectManager.CreateGameObject("SourceContainer").AddComponent<AudioSource>();
            AudioClip clip = AudioManager.GetInst().GetAudioClip(assetPath, prefabName);
            audioSource.clip = clip;
            return new AudioSourcePoolableObject(poolKey, audioSource);
        }

        public static ObjectPoolManager GetInst()
        {
            return GameManager.instance.GetManager<ObjectPoolManager>(typeof(ObjectPoolManager), true);
        }

        //切换缓存序列的索引
        void ChangeUseCache()
        {
            useCacheIdx = (useCacheIdx + 1) % 2;
        }

        //切换为正在使用的缓存序列
        List<ResourcePoolableObject> GetUseCache()
        {
            return cacheObject[useCacheIdx];
        }

        //切换为等待释放的缓存序列
        List<ResourcePoolableObject> GetReleaseCache()
        {
            return cacheObject[(useCacheIdx + 1) % 2];
        }

        // Update is called once per frame
        void Update()
        {
            if (Time.time >= nextCheckTime)
            {
                List<ResourcePoolableObject> releaseCache = GetReleaseCache();
                List<ResourcePoolableObject> useCache = GetUseCache();
                // Example: with 25 entries to check, passes one second apart handle 10, 10 and 5,
                // and the third pass clears the list and swaps.
                for (int i = 0; cacheChecker < releaseCache.Count && i < oneTimeCheckNum; i++)
                {
                    ResourcePoolableObject poolableObject = releaseCache[cacheChecker];
                    if (poolableObject.CanRelease())
                    {
                        ReleaseObject(poolableObject.PoolNameKey, poolableObject);
                        releaseCache[cacheChecker] = null;
                    }
                    else
                    {
                        // The object is carried over into the list currently in use, so it is
                        // checked again after the next swap.
                        useCache.Add(poolableObject);
                    }
                    cacheChecker++;
                }
                if (cacheChecker >= releaseCache.Count)
                {
                    releaseCache.Clear();
                    cacheChecker = 0;
                    ChangeUseCache();
                }
                // Set after each check, so the sweep runs at most once per second whatever the
                // frame rate.
                nextCheckTime = Time.time + checkInterval;
            }
        }
    }


}
