/*
 * Buffers events for later polling: network messages received through EventManager and local
 * events pushed directly are stored per id until a Poll call takes the whole list. Each Poll
 * removes what it returns, so every stored item is handed out once, and later polls return null
 * until something new arrives.
 */
using System.Collections.Generic;
using Google.Protobuf;
using UnityEngine;

namespace Managers
{
    public class GlobalEventManager : IManager
    {
        private Dictionary<int, List<IMessage>> netEvents = new Dictionary<int, List<IMessage>>();

        private Dictionary<GlobalEventType, List<Dictionary<string, object>>> localEvents =
            new Dictionary<GlobalEventType, List<Dictionary<string, object>>>();

        public static GlobalEventManager GetInst()
        {
            return GameManager.instance.GetManager<GlobalEventManager>(typeof(GlobalEventManager));
        }

        public void ListenNetEvent(int msgId, MessageParser parser)
        {
            // The callback captures msgId, so each message lands in the list for its own id;
            // listening to the same id twice stores each message twice.
            EventManager.GetInst().ListenNetEvent(this.gameObject, msgId, parser,
                delegate(IMessage msg) { OnRecvNetEvent(msgId, msg); });
        }

        public void UnlistenNetEvent(int msgId)
        {
            // Messages that are already buffered stay available to PollNetEvent.
            EventManager.GetInst().UnlistenNetEvent(this.gameObject, msgId);
        }

        private void OnRecvNetEvent(int msgId, IMessage message)
        {
            if (!netEvents.ContainsKey(msgId))
            {
                netEvents[msgId] = new List<IMessage>();
            }

            netEvents[msgId].Add(message);
        }

        /// <summary>
        /// Returns null rather than an empty list when nothing is buffered for the id.
        /// </summary>
        public List<IMessage> PollNetEvent(int msgId)
        {
            if (!netEvents.ContainsKey(msgId))
            {
                return null;
            }

            List<IMessage> res = netEvents[msgId];
            netEvents.Remove(msgId);
            return res;
        }

        public List<Dictionary<string, object>> PollLocalEvent(GlobalEventType msgId)
        {
            if (!localEvents.ContainsKey(msgId))
            {
                return null;
            }

            List<Dictionary<string, object>> res = localEvents[msgId];
            localEvents.Remove(msgId);
            return res;
        }

        public void PushLocalEvent(GlobalEventType msgId, Dictionary<string, object> param)
        {
            // Events pile up in push order until PollLocalEvent takes them all.
            if (!localEvents.ContainsKey(msgId))
            {
                localEvents[msgId] = new List<Dictionary<string, object>>();
            }

            localEvents[msgId].Add(param);
        }
    }
}
