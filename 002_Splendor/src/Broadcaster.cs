/*
 * Delivers a parsed server message to listeners as a payload event, then raises a broadcast-id
 * change event carrying broadcastId under the key "broadcastId".
 */
using System.Collections.Generic;
using Managers;

namespace Splendor
{
    public class Broadcaster
    {
        public void BroadcastGameNotify(int msgId, int broadcastId, object info)
        {
            EventManager.GetInst().DispatchPayloadEvent(msgId, info);
            //广播一个事件 通知播放完成一个广播
            EventManager.GetInst().DispatchEvent(SplendorGameEvent.SvrBroadcastIdChange, new Dictionary<string, object>()
            {
                { "broadcastId", broadcastId }
            });
        }
    }
}
