// Stand-in for the Unity engine's player loop (namespace StandIn): the host API that runs frames, lifecycle messages, coroutines and the main-thread synchronization context.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Engine
    {
        internal sealed class Messages
        {
            /// <summary>
            /// Only these six messages are looked up and sent in this stub, whereas Unity also
            /// sends LateUpdate, FixedUpdate and many other messages that are never called here.
            /// </summary>
            public MethodInfo Awake, OnEnable, Start, Update, OnDisable, OnDestroy;
        }

        private sealed class FrameContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                Posted.Enqueue((d, state));
            }

            /// <summary>Inline on the main thread; from another thread, waits for the frame loop to run it.</summary>
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Environment.CurrentManagedThreadId == mainThread)
                {
                    d(state);
                    return;
                }
                using ManualResetEventSlim done = new ManualResetEventSlim();
                Posted.Enqueue((s =>
                {
                    try
                    {
                        d(s);
                    }
                    finally
                    {
                        done.Set();
                    }
                }, state));
                done.Wait();
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static string pendingScene;
        private static readonly List<MonoBehaviour> Updatables = new List<MonoBehaviour>();
        private static readonly List<Coroutine> Running = new List<Coroutine>();

        /// <summary>Whether a coroutine is waiting out a WaitForSeconds (the host waits for it before it takes a command).</summary>
        public static bool TimersRunning => Running.Exists(c => !c.done && c.timed);
        private static readonly List<Object> PendingDestroy = new List<Object>();
        private static readonly ConcurrentQueue<(SendOrPostCallback, object)> Posted = new ConcurrentQueue<(SendOrPostCallback, object)>();
        private static readonly ConcurrentDictionary<Type, Messages> MessageCache = new ConcurrentDictionary<Type, Messages>();
        private static readonly FrameContext Context = new FrameContext();
        private static int mainThread = -1;
        private static string loadedScene;
        private static int endOfFrameSerial;

        /// <summary>Simulated seconds per frame.</summary>
        public static float FrameTime { get; set; } = 1f / 30;

        /// <summary>Exceptions caught from lifecycle messages, coroutines, event listeners and posted continuations.</summary>
        public static List<Exception> Errors { get; } = new List<Exception>();

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>Receives every Debug line.</summary>
        public static Action<string> LogSink { get; set; } = line => Console.Out.WriteLine(line);

        /// <summary>The scene's root objects.</summary>
        public static IReadOnlyList<GameObject> Roots => roots.AsReadOnly();

        /// <summary>Raised at the end of Reset, for add-ons that keep their own state.</summary>
        public static event Action OnReset;

        /// <summary>Makes the calling thread the main thread: async continuations posted to it run in the frame loop.</summary>
        public static void Install()
        {
            mainThread = Environment.CurrentManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(Context);
        }

        /// <summary>One frame: time; sceneLoaded; Start; Update; coroutines; posted continuations; end-of-frame coroutines; destroys; scene load.</summary>
        public static void Frame()
        {
            UnityEngine.Networking.UnityWebRequest.FinishPending();
            Time.frameCount++;
            Time.deltaTime = FrameTime;
            Time.now += FrameTime;
            if (loadedScene != null)
            {
                string scene = loadedScene;
                loadedScene = null;
                SceneManager.RaiseSceneLoaded(scene);
            }
            foreach (MonoBehaviour b in Updatables.ToArray())
            {
                if (!b.started && b.enabledCalled)
                {
                    b.started = true;
                    // Start is invoked as a plain method and its return value is dropped, so a
                    // Start declared to return IEnumerator never runs its body here, whereas Unity
                    // runs such a Start as a coroutine.
                    Send(b, b.messages.Start);
                }
            }
            foreach (MonoBehaviour b in Updatables.ToArray())
            {
                if (b.started && b.enabledCalled && b.messages.Update != null)
                {
                    Send(b, b.messages.Update);
                }
            }
            ResumeCoroutines(false);
            for (int n = Posted.Count; n > 0 && Posted.TryDequeue(out (SendOrPostCallback callback, object state) item); n--)
            {
                try
                {
                    item.callback(item.state);
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
            endOfFrameSerial++;
            ResumeCoroutines(true);
            while (PendingDestroy.Count > 0)
            {
                Object[] batch = PendingDestroy.ToArray();
                PendingDestroy.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                foreach (GameObject root in roots.ToArray())
                {
                    if (!root.dontDestroyOnLoad)
                    {
                        DestroyNow(root);
                    }
                }
                loadedScene = scene;
            }
        }

        /// <summary>Destroys every scene object at once and clears all engine state; time starts again at 0.</summary>
        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray())
            {
                DestroyNow(root);
            }
            roots.Clear();
            Updatables.Clear();
            Running.Clear();
            PendingDestroy.Clear();
            Posted.Clear();
            pendingScene = null;
            loadedScene = null;
            endOfFrameSerial = 0;
            SceneManager.ClearSubscribers();
            PlayerPrefs.ClearCache();
            AssetBundle.UnloadAll();
            Prefabs.ClearCaches();
            Time.now = 0;
            Time.deltaTime = 0f;
            Time.frameCount = 0;
            lock (Errors)
            {
                Errors.Clear();
            }
            QuitRequested = false;
            OnReset?.Invoke();
        }

        internal static void Report(Exception e)
        {
            Debug.LogException(e);
            lock (Errors)
            {
                Errors.Add(e);
            }
        }

        private static Messages MessagesOf(Type type)
        {
            return MessageCache.GetOrAdd(type, t => new Messages
            {
                Awake = Find(t, "Awake"),
                OnEnable = Find(t, "OnEnable"),
                Start = Find(t, "Start"),
                Update = Find(t, "Update"),
                OnDisable = Find(t, "OnDisable"),
                OnDestroy = Find(t, "OnDestroy")
            });
        }

        private static MethodInfo Find(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        private static void Send(Behaviour b, Func<Messages, MethodInfo> pick)
        {
            if (b is MonoBehaviour mb)
            {
                Send(mb, pick(mb.messages ??= MessagesOf(mb.GetType())));
            }
        }

        private static void Send(MonoBehaviour b, MethodInfo method)
        {
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        /// <summary>A behaviour joins the scene: MonoBehaviours with Start or Update go on the frame list.</summary>
        internal static void Register(Behaviour b)
        {
            if (b is MonoBehaviour mb && !mb.registered)
            {
                mb.messages ??= MessagesOf(mb.GetType());
                if (mb.messages.Start != null || mb.messages.Update != null)
                {
                    mb.registered = true;
                    Updatables.Add(mb);
                }
            }
        }

        /// <summary>Awake (once), then OnEnable if enabled.</summary>
        internal static void Wake(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, m => m.Awake);
            }
            if (!b.enabledCalled && !b.destroyed && b.gameObject.IsLive)
            {
                b.enabledCalled = true;
                Send(b, m => m.OnEnable);
            }
        }

        /// <summary>Sends the messages due when an object's active-in-hierarchy state may have changed.</summary>
        internal static void LiveChanged(GameObject go, bool wasLive)
        {
            bool live = go.IsLive;
            if (live && !wasLive)
            {
                Activate(go);
            }
            else if (!live && wasLive)
            {
                Deactivate(go);
            }
        }

        private static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b && !b.destroyed && go.IsLive)
                {
                    Wake(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.IsLive)
                {
                    Activate(child.gameObject);
                }
            }
        }

        /// <summary>OnDisable for enabled behaviours in the subtree; their coroutines stop.</summary>
        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b && b.enabledCalled)
                {
                    b.enabledCalled = false;
                    Send(b, m => m.OnDisable);
                }
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Deactivate(child.gameObject);
            }
        }

        internal static void SetParent(Transform t, Transform parent, bool worldPositionStays)
        {
            if (parent == t.parentT)
            {
                return;
            }
            for (Transform p = parent; p != null; p = p.parentT)
            {
                if (p == t)
                {
                    Debug.LogError("Cannot make a transform a child of itself or of its own descendant.");
                    return;
                }
            }
            GameObject go = t.gameObject;
            bool wasLive = go.IsLive;
            Vector3 world = t.position;
            if (t.parentT != null)
            {
                t.parentT.children.Remove(t);
            }
            else if (go.inScene)
            {
                roots.Remove(go);
            }
            t.parentT = parent;
            if (parent != null)
            {
                parent.children.Add(t);
            }
            else if (go.inScene)
            {
                roots.Add(go);
            }
            if (worldPositionStays)
            {
                t.position = world;
            }
            LiveChanged(go, wasLive);
        }

        /// <summary>A finished clone joins the scene under parent (or as a root) and is awoken.</summary>
        internal static void Place(GameObject clone, Transform parent)
        {
            JoinScene(clone);
            if (parent != null)
            {
                Prefabs.AttachChild(parent.gameObject, clone);
            }
            else
            {
                roots.Add(clone);
            }
            if (clone.IsLive)
            {
                Activate(clone);
            }
        }

        private static void JoinScene(GameObject go)
        {
            go.inScene = true;
            foreach (Component c in go.components)
            {
                if (c is Behaviour b)
                {
                    Register(b);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                JoinScene(child.gameObject);
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // The root of the hierarchy is marked even when a child object or its component is
                // passed, whereas Unity applies DontDestroyOnLoad only to root objects and logs a
                // warning for others.
                go.transform.root.gameObject.dontDestroyOnLoad = true;
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is GameObject || obj is Component)
            {
                PendingDestroy.Add(obj);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                Deactivate(go);
                Kill(go);
                if (go.transform.parentT != null)
                {
                    go.transform.parentT.children.Remove(go.transform);
                }
                else
                {
                    roots.Remove(go);
                }
                return;
            }
            Component c = (Component)obj;
            if (c is Behaviour b && b.enabledCalled)
            {
                b.enabledCalled = false;
                Send(b, m => m.OnDisable);
            }
            KillComponent(c);
            c.gameObject?.components.Remove(c);
        }

        /// <summary>OnDestroy for behaviours that were awoken; the whole subtree is marked destroyed.</summary>
        private static void Kill(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                KillComponent(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Kill(child.gameObject);
            }
            go.destroyed = true;
        }

        private static void KillComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                if (mb.awoken)
                {
                    Send(mb, m => m.OnDestroy);
                }
                if (mb.registered)
                {
                    mb.registered = false;
                    Updatables.Remove(mb);
                }
            }
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException(nameof(routine));
            }
            if (owner.gameObject == null || !owner.gameObject.IsLive)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            owner.coroutines.Add(co);
            Running.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co != null && !co.done)
            {
                co.done = true;
                co.owner.coroutines.Remove(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in mb.coroutines)
            {
                co.done = true;
            }
            mb.coroutines.Clear();
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in Running.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (endOfFrame)
                {
                    if (co.endOfFrame == 0 || co.endOfFrame > endOfFrameSerial)
                    {
                        continue;
                    }
                }
                else
                {
                    if (co.endOfFrame != 0 || Time.frameCount < co.minFrame)
                    {
                        continue;
                    }
                    try
                    {
                        if (co.ready != null && !co.ready())
                        {
                            continue;
                        }
                    }
                    catch (Exception e)
                    {
                        Report(e);
                        StopCoroutine(co);
                        continue;
                    }
                }
                Step(co);
            }
            Running.RemoveAll(c => c.done);
        }

        /// <summary>Runs the coroutine up to its next yield and records what it waits for.</summary>
        private static void Step(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    StopCoroutine(co);
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    StopCoroutine(co);
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                co.ready = null;
                co.timed = yielded is WaitForSeconds;
                co.endOfFrame = 0;
                co.minFrame = Time.frameCount + 1;
                switch (yielded)
                {
                    case WaitForEndOfFrame _:
                        co.endOfFrame = endOfFrameSerial + 1;
                        return;
                    case WaitForSeconds wait:
                        double until = Time.now + wait.seconds;
                        co.ready = () => Time.now >= until - 1e-5;
                        return;
                    case CustomYieldInstruction custom:
                        co.ready = () => !custom.keepWaiting;
                        return;
                    case AsyncOperation operation:
                        co.ready = () => operation.isDone;
                        return;
                    case Coroutine other:
                        co.ready = () => other.done;
                        return;
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    default:
                        return;
                }
            }
        }
    }
}
