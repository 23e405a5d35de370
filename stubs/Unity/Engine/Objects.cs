// Stand-in for the Unity engine (UnityEngine): objects, game objects, components and behaviours with Unity's lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Prefabs.Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Prefabs.Instantiate(original, parent);
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Engine.DontDestroyOnLoad(target);
        }

        internal Object ShallowCopy()
        {
            return (Object)MemberwiseClone();
        }

        public static bool operator ==(Object a, Object b)
        {
            if (a is null || b is null)
            {
                return (a is null || a.destroyed) && (b is null || b.destroyed);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return !(obj is null) && !obj.destroyed;
        }

        /// <summary>
        /// Unity's Equals also treats a destroyed object as equal to null, so
        /// destroyed.Equals(null) is true there; here it compares references only, so only the
        /// operators and the bool conversion take destruction into account.
        /// </summary>
        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return destroyed ? "null" : name + " (" + GetType().FullName + ")";
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool inScene;
        internal bool dontDestroyOnLoad;
        /// <summary>
        /// Every GameObject here carries a RectTransform, so transform is always a RectTransform,
        /// while in Unity a plain GameObject gets a Transform that is not one.
        /// </summary>
        private readonly RectTransform rectTransform;

        public GameObject() : this("New Game Object", true)
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        /// <summary>inScene false makes an asset object (prefab part) that never gets messages.</summary>
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            rectTransform = new RectTransform();
            rectTransform.Attach(this);
            this.inScene = inScene;
            if (inScene)
            {
                Engine.roots.Add(this);
            }
        }

        public Transform transform => rectTransform;

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (rectTransform.parentT == null || rectTransform.parentT.gameObject.activeInHierarchy);

        internal bool IsLive => inScene && !destroyed && activeInHierarchy;

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool was = IsLive;
            active = value;
            Engine.LiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform) || componentType == typeof(RectTransform))
            {
                return rectTransform;
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.Attach(this);
            if (inScene && component is Behaviour behaviour)
            {
                Engine.Register(behaviour);
                if (IsLive)
                {
                    Engine.Wake(behaviour);
                }
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        /// <summary>Depth-first, this object first.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            foreach (Transform child in go.rectTransform.children)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        /// <summary>Active scene objects only: a name anywhere in the scene, or a path whose first part is a root.</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.TrimStart('/').Split('/');
                foreach (GameObject root in Engine.roots)
                {
                    if (root.name == parts[0] && root.activeInHierarchy)
                    {
                        Transform found = Transform.FindPath(root.transform, parts, 1, true);
                        if (found != null)
                        {
                            return found.gameObject;
                        }
                    }
                }
                return null;
            }
            foreach (GameObject root in Engine.roots)
            {
                GameObject found = FindByName(root, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static GameObject FindByName(GameObject go, string name)
        {
            if (!go.activeInHierarchy)
            {
                return null;
            }
            if (go.name == name)
            {
                return go;
            }
            foreach (Transform child in go.rectTransform.children)
            {
                GameObject found = FindByName(child.gameObject, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        private GameObject owner;

        public GameObject gameObject => owner;

        public Transform transform => owner?.transform;

        public override string name
        {
            get => owner != null ? owner.name : base.name;
            set
            {
                if (owner != null)
                {
                    owner.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        internal void Attach(GameObject go)
        {
            owner = go;
            go.components.Add(this);
        }

        public T GetComponent<T>() => owner.GetComponent<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
    }

    /// <summary>
    /// Lacks Unity's enabled property.
    /// </summary>
    public class Behaviour : Component
    {
        internal bool awoken;
        internal bool enabledCalled;

        /// <summary>True once OnEnable has run and until OnDisable.</summary>
        public bool isActiveAndEnabled => enabledCalled;
    }

    /// <summary>
    /// Lacks Unity's StopCoroutine and StopAllCoroutines.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal Engine.Messages messages;
        internal bool registered;
        internal bool started;

        /// <summary>Runs the first step at once, then one step per yield as the frames go by.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }
    }

    /// <summary>
    /// Lacks Unity's static CreateInstance.
    /// </summary>
    public class ScriptableObject : Object
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }
}
