/*
 * Adapters that let the event system call different callback shapes through one
 * Callback(Dictionary) entry point, plus ListenerInfo, which holds a listener with its
 * registration settings.
 */
using System.Collections.Generic;
using UnityEngine;
using Google.Protobuf;
using static Managers.EventManager;

namespace Managers
{
    public class EventListener
    {
        public virtual void Callback(Dictionary<string, object> param)
        {
           
        }
    }

    public class PayloadEventListener : EventListener
    {

        private PayloadEventListenerCallBack listener;

        public PayloadEventListener(PayloadEventListenerCallBack listener)
        {
            this.listener = listener;
        }

        public override void Callback(Dictionary<string, object> param)
        {
            // The dispatched dictionary must hold the payload under "obj"; a missing key throws.
            var obj = param["obj"];
            listener(obj);
        }
    }

    public class DictEventListener : EventListener
    {

        private EventListenerCallBack listener;

        public DictEventListener(EventListenerCallBack listener)
        {
            this.listener = listener;
        }

        public override void Callback(Dictionary<string, object> param)
        {

            listener(param);
        }
    }

    public class NetEventListener : EventListener
    {
        private MessageParser parser;
        private NetEventListenerCallback listener;

        public NetEventListener(MessageParser parser, NetEventListenerCallback listener)
        {
            this.parser = parser;
            this.listener = listener;
        }

        public override void Callback(Dictionary<string, object> param)
        {
            // Expects a ServerMessage under "serverMessage" and hands the listener its body
            // already parsed with this listener's parser.
            ServerMessage serverMessage = (ServerMessage)param["serverMessage"];
            IMessage msg = parser.ParseFrom(serverMessage.MsgBody);
            listener(msg);
        }
    }

    public class ListenerInfo
    {

        public EventListener Listener { get; set; }

        public Dictionary<string, object> Param { get; set; }

        public int WaitCount { get; set; }

        public int Priority { get; set; }

        /// <summary>
        /// waitCount defaults to -1 and priority to ExecutePriority.Normal. Param is never left
        /// null.
        /// </summary>
        public ListenerInfo(EventListener listener, Dictionary<string, object> param, int waitCount = -1,
            int priority = Configs.ExecutePriority.Normal)
        {
            Listener = listener;
            Param = param;
            WaitCount = waitCount;
            this.Param ??= new Dictionary<string, object>();
            Priority = priority;
        }

        /// <summary>
        /// Passes the dispatch-time parameters to the listener, not the stored Param.
        /// </summary>
        public virtual void Trigger(Dictionary<string, object> param)
        {
            Listener.Callback(param);
        }
    }
}
