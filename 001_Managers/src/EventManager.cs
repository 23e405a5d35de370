/*
 * Routes integer-typed events from dispatchers to callbacks that are registered per GameObject.
 * Listeners are stored as eventType, then a per-object id, then a list of ListenerInfo. Each
 * GameObject gets a numeric id on its first registration, and gameObjectListenEvents remembers
 * which types it joined so they can be dropped together. UI and network events each share one
 * event type and are told apart by a "uiEventType" or "msgId" entry, which both the dispatching
 * side and the listener's filter dictionary carry. A dispatch gathers the listeners of the type,
 * sorts them by priority and calls those whose filter entries all match the event's parameters.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;
using Nice.Proto;
using UnityEngine;

namespace Managers
{
    /// <summary>
    /// Registered as a base manager by GameManager and reached through GetInst, which goes through
    /// GameManager's static instance, so it can only be used after GameManager.Init has created it.
    /// </summary>
    public class EventManager : IManager
    {
        /// <summary>
        /// Three callback shapes are supported: the full parameter dictionary, a protobuf message
        /// and a bare payload object; the Listen overloads wrap each one in a listener object
        /// before storing it.
        /// </summary>
        public delegate void EventListenerCallBack(Dictionary<string, object> param);

        public delegate void NetEventListenerCallback(IMessage msg);

        public delegate void PayloadEventListenerCallBack(object obj);

        /// <summary>
        /// Only ever incremented, so ids start at 1 and are unique for this manager's lifetime; an
        /// object that loses all its listeners and registers again gets a fresh id.
        /// </summary>
        private long eventListenerIdGen;

        private int eventDepth;

        /// <summary>
        /// eventType to GameObject id to that object's listeners for the type; UnlistenEvent
        /// removes emptied inner dictionaries, so DispatchEvent can skip types that have no key
        /// here.
        /// </summary>
        private Dictionary<int, Dictionary<long, List<ListenerInfo>>> eventListeners =
            new Dictionary<int, Dictionary<long, List<ListenerInfo>>>();

        /// <summary>
        /// Per object, the event types it registered, with one entry per ListenEvent call, so a
        /// type joined twice appears twice.
        /// </summary>
        private Dictionary<GameObject, List<int>> gameObjectListenEvents = new Dictionary<GameObject, List<int>>();
        /// <summary>
        /// Object to the id used as the middle key of eventListeners; the id is released together
        /// with the object's entry in gameObjectListenEvents.
        /// </summary>
        private Dictionary<GameObject, long> gameObjectIdMapper = new Dictionary<GameObject, long>();
        /// <summary>
        /// Objects whose listeners are removed in one go by ClearChangeSceneClearListener; an
        /// object added twice is just unlistened twice, and the second pass finds nothing to
        /// remove.
        /// </summary>
        private List<GameObject> changeSceneClearListener = new List<GameObject>();

        public static EventManager GetInst()
        {
            return GameManager.GetEventManager();
        }
        
        
        public void AddChangeSceneClearListener(GameObject obj)
        {
            changeSceneClearListener.Add(obj);
        }

        public void ClearChangeSceneClearListener()
        {
            foreach (GameObject obj in changeSceneClearListener)
            {
                UnlistenAllObjListener(obj);
            }

            // Cleared after the loop, so each registered object is processed in this call and then
            // forgotten.
            changeSceneClearListener.Clear();
        }

        public void DispatchUIEvent(int uiEvenetType, Dictionary<string, object> param)
        {
            if (param == null)
            {
                param = new Dictionary<string, object>();
            }

            // The UI type travels in the parameters, and a ListenUiEvent filter holding the same
            // "uiEventType" is what selects the listener; for example, DispatchUIEvent(3, null)
            // reaches only listeners registered with uiEvenetType 3. The caller's dictionary is
            // modified in place.
            param["uiEventType"] = uiEvenetType;
            DispatchEvent(EventType.UIEvent, param);
        }

        public void DispatchNetEvent(int msgId, Dictionary<string, object> param)
        {
            if (param == null)
            {
                param = new Dictionary<string, object>();
            }

            // Same scheme for network messages, keyed by "msgId".
            param["msgId"] = msgId;
            DispatchEvent(EventType.NetEvent, param);
        }

        public void DispatchPayloadEvent(int eventType, object obj)
        {
            // The payload travels under the "obj" key of a fresh dictionary.
            Dictionary<string, object> param = new Dictionary<string, object>()
            {
                {"obj", obj}
            };
            DispatchEvent(eventType, param);
        }

        public void DispatchEvent(int eventType, Dictionary<string, object> param = null)
        {
            // A type with no listeners returns at once, without touching param.
            if (eventListeners.ContainsKey(eventType))
            {
                eventDepth++;
                if (param == null)
                {
                    param = new Dictionary<string, object>();
                }

                // Lets callbacks see which type fired; any "eventType" the caller set is
                // overwritten.
                param["eventType"] = eventType;

                //不同GameObject间排序并按优先级排序
                List<ListenerInfo> listeners = new List<ListenerInfo>();
                // Listeners are copied into a new list, so callbacks that add or remove listeners
                // during this dispatch don't change who is called in this round.
                foreach (List<ListenerInfo> _info in eventListeners[eventType].Values)
                {
                    listeners.AddRange(_info);
                }

                // Ascending order, so a lower Priority value runs first; for example, priorities
                // 5, 0 and 10 run as 0, 5, 10.
                listeners.Sort((a, b) => a.Priority - b.Priority);
                foreach (ListenerInfo info in listeners)
                {
                    if (info != null)
                    {
                        bool checkPass = true;
                        // Every filter entry must be present in param with an Equals-equal value,
                        // so an empty filter matches every dispatch of the type. Boxed values
                        // compare by type as well, so int 3 matches int 3 but not long 3.
                        foreach (string key in info.Param.Keys)
                        {
                            if (!param.ContainsKey(key) || !param[key].Equals(info.Param[key]))
                            {
                                checkPass = false;
                                break;
                            }
                        }

                        if (checkPass)
                        {
                            // -1 means the listener is called on every match. Otherwise each match
                            // lowers the count. Example with 2: the first match leaves 1 and makes
                            // no call, the second leaves 0 and calls, the third leaves -1 and
                            // calls, and from then on the else branch runs. A count of 0 therefore
                            // calls on the first match and on every match after it.
                            if (info.WaitCount != -1)
                            {
                                info.WaitCount -= 1;

                                if (info.WaitCount <= 0)
                                {
                                    info.Trigger(param);
                                }
                            }
                            else
                            {
                                info.Trigger(param);
                            }
                        }
                    }
                }

                eventDepth--;
            }
        }

        /// <summary>
        /// Registers under EventType.UIEvent with uiEvenetType written into the filter, matching
        /// what DispatchUIEvent adds; a waitCount of 0 makes it fire from the first match on.
        /// </summary>
        public void ListenUiEvent(GameObject gameObj, int uiEvenetType, EventListenerCallBack listener,
            Dictionary<string, object> param = null)
        {
            if (param == null)
            {
                param = new Dictionary<string, object>();
            }

            param["uiEventType"] = uiEvenetType;
            ListenEvent(gameObj: gameObj, eventType: EventType.UIEvent, listener: listener, waitCount: 0, param: param);
        }

        public void ListenNetEvent(GameObject gameObj, int msgId, MessageParser parser, NetEventListenerCallback listener,
            Dictionary<string, object> param = null)
        {
            if (param == null)
            {
                param = new Dictionary<string, object>();
            }

            param["msgId"] = msgId;
            // The parser and the protobuf callback are bundled into a NetEventListener, and the
            // "msgId" filter limits it to dispatches for that id.
            NetEventListener netListener = new NetEventListener(parser, listener);
            ListenEvent(gameObj: gameObj, eventType: EventType.NetEvent, listener: netListener, waitCount: 0, param: param);
        }


        public void ListenEvent(MonoBehaviour gameObj, int eventType, EventListenerCallBack listener, int waitCount = -1,
            Dictionary<string, object> param = null, int priority = Configs.ExecutePriority.Normal)
        {
            // The component's GameObject becomes the owner, so UnlistenAllObjListener on that
            // GameObject removes this listener.
            ListenEvent(gameObj.gameObject, eventType, listener, waitCount, param, priority);
        }

        public void ListenEvent(GameObject gameObj, int eventType, EventListenerCallBack listener, int waitCount = -1,
            Dictionary<string, object> param = null, int priority = Configs.ExecutePriority.Normal)
        {
            EventListener _listener = new DictEventListener(listener);
            ListenEvent(gameObj, eventType, _listener, waitCount, param, priority);
        }

        public void ListenPayloadEvent(GameObject gameObj, int eventType, PayloadEventListenerCallBack listener,
            int waitCount = -1, Dictionary<string, object> param = null)
        {
            EventListener _listener = new PayloadEventListener(listener);
            // No priority is passed on, so payload listeners always get the default priority.
            ListenEvent(gameObj, eventType, _listener, waitCount, param);
        }

        public void ListenEvent(GameObject gameObj, int eventType, EventListener listener, int waitCount = -1,
            Dictionary<string, object> param = null, int priority = Configs.ExecutePriority.Normal)
        {
            // The first registration for an object assigns its id and an empty type list; later
            // calls reuse them.
            if (!gameObjectIdMapper.ContainsKey(gameObj))
            {
                gameObjectIdMapper[gameObj] = ++eventListenerIdGen;
                gameObjectListenEvents[gameObj] = new List<int>();
            }
            
            // Recorded even if the object already listens to this type, so UnlistenAllObjListener
            // later visits the type once per registration.
            gameObjectListenEvents[gameObj].Add(eventType);
            ListenerInfo info = new ListenerInfo(listener, param, waitCount, priority);
            if (!eventListeners.ContainsKey(eventType))
            {
                eventListeners[eventType] = new Dictionary<long, List<ListenerInfo>>();
            }

            if (!eventListeners[eventType].ContainsKey(gameObjectIdMapper[gameObj]))
            {
                eventListeners[eventType][gameObjectIdMapper[gameObj]] = new List<ListenerInfo>();
            }

            // Several listeners of one object for one type share this list and are removed
            // together.
            eventListeners[eventType][gameObjectIdMapper[gameObj]].Add(info);
        }

        /// <summary>
        /// Removes all of the object's listeners for eventType at once but only one entry of that
        /// type from its bookkeeping list; when that list empties, the object's id is released as
        /// well.
        /// </summary>
        public void UnlistenEvent(GameObject gameObj, int eventType)
        {
            if (!gameObjectIdMapper.ContainsKey(gameObj))
            {
                return;
            }

            long objId = gameObjectIdMapper[gameObj];
            gameObjectListenEvents[gameObj].Remove(eventType);

            if (eventListeners.ContainsKey(eventType))
            {
                eventListeners[eventType].Remove(objId);
                if (eventListeners[eventType].Count == 0)
                {
                    // Dropping an emptied type keeps DispatchEvent's early return effective.
                    eventListeners.Remove(eventType);
                }
            }

            if (gameObjectListenEvents[gameObj].Count == 0)
            {
                gameObjectListenEvents.Remove(gameObj);
                gameObjectIdMapper.Remove(gameObj);
            }
        }

        public void UnlistenAllObjListener(GameObject gameObj)
        {
            if (!gameObjectListenEvents.ContainsKey(gameObj))
            {
                return;
            }
            // Iterates over a copy, because UnlistenEvent removes from this list and may remove
            // the object's entry entirely.
            foreach (var eventType in new List<int>(gameObjectListenEvents[gameObj]))
            {
                UnlistenEvent(gameObj, eventType);
            }
        }

        /// <summary>
        /// Here eventType is a message id: only this object's NetEvent listeners whose "msgId"
        /// filter equals it are removed, and its other net listeners stay.
        /// </summary>
        public void UnlistenNetEvent(GameObject gameObj, int eventType)
        {
            if (!gameObjectListenEvents.ContainsKey(gameObj))
            {
                return;
            }

            long objId = gameObjectIdMapper[gameObj];
            if (!eventListeners.ContainsKey(EventType.NetEvent))
            {
                return;
            }

            if (!eventListeners[EventType.NetEvent].ContainsKey(objId))
            {
                return;
            }

            List<ListenerInfo> infos = eventListeners[EventType.NetEvent][objId];
            // The copy is walked so that matching entries can be removed from infos during the
            // loop.
            foreach (var info in new List<ListenerInfo>(infos))
            {
                if ((int) info.Param["msgId"] == eventType)
                {
                    infos.Remove(info);
                }
            }
        }
    }
}
