using UnityEngine;

namespace NiceFramework
{
    /// <summary>
    /// Tells GameObjectManager which pool a pooled GameObject goes back to.
    /// </summary>
    public class PoolGameObjectMarker : MonoBehaviour
    {
        public string PoolKey;
        public PoolableObject PoolObj;
    }
}
