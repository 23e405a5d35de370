using UnityEngine;

namespace NiceFramework
{
    /// <summary>
    /// An object kept in an ObjectPool: shown under its user's parent on Get, parked under the pool
    /// root on release.
    /// </summary>
    public abstract class PoolableObject
    {
        protected readonly GameObject gameObject;

        public string PoolNameKey { get; }

        protected PoolableObject(string poolKey, GameObject go)
        {
            PoolNameKey = poolKey;
            gameObject = go;
        }

        public abstract T GetHolder<T>() where T : Component;

        public void OnCreate(Transform parent)
        {
            gameObject.transform.SetParent(parent, false);
            gameObject.SetActive(true);
        }

        public virtual void OnRelease(Transform poolRoot)
        {
            gameObject.SetActive(false);
            gameObject.transform.SetParent(poolRoot, false);
        }
    }

    /// <summary>
    /// A pooled prefab instance, marked so that GameObjectManager returns it to its pool.
    /// </summary>
    public class GameObjectPoolableObject : PoolableObject
    {
        public GameObjectPoolableObject(string poolKey, GameObject go) : base(poolKey, go)
        {
            PoolGameObjectMarker marker = go.AddComponent<PoolGameObjectMarker>();
            marker.PoolKey = poolKey;
            marker.PoolObj = this;
        }

        public override T GetHolder<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    /// <summary>
    /// A pooled resource that the pool sweep releases once it is no longer in use.
    /// </summary>
    public abstract class ResourcePoolableObject : PoolableObject
    {
        protected ResourcePoolableObject(string poolKey, GameObject go) : base(poolKey, go)
        {
        }

        public abstract bool CanRelease();
    }

    public class AudioSourcePoolableObject : ResourcePoolableObject
    {
        private readonly AudioSource source;

        public AudioSourcePoolableObject(string poolKey, AudioSource src) : base(poolKey, src.gameObject)
        {
            source = src;
        }

        public override T GetHolder<T>()
        {
            return source as T;
        }

        public override bool CanRelease()
        {
            return !source.isPlaying;
        }

        /// <summary>
        /// ObjectPoolManager.GetAudio takes a source again without OnCreate, so it stays active
        /// when parked.
        /// </summary>
        public override void OnRelease(Transform poolRoot)
        {
            gameObject.transform.SetParent(poolRoot, false);
        }
    }
}
