/*
 * Connects the game's main thread to the socket traffic handled by NetUtil. PreInitialize0 starts
 * a background thread that connects and then loops reading frames, plus a coroutine that runs
 * every frame. The coroutine turns the thread's flags into Offline and ReconnectSucc events and
 * dequeues at most one server message per frame. Each message is dispatched as a net event by its
 * id. If its sequence number matches a request sent through WriteProto with a callback, that
 * callback runs once and is then removed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using Google.Protobuf;
using Util;

namespace Managers
{
    // 为每个消息添加回调
    public class SeqMsgCallback
    {

        public const int BASE_TTL = 2000;

        public SeqMsgCallback(int seq, NetManager.MsgListener callback)
        {
            Seq = seq;
            Callback = callback;
        }

        public int Seq { get; set; }

        public NetManager.MsgListener Callback { get; set; }

        /// <summary>
        /// The constructor leaves this at zero.
        /// </summary>
        public int ttl { get; set; }

    }

    public class NetManager : IManager
    {
        /// <summary>
        /// Keeps a list of listeners for each message id; registering the same listener twice adds
        /// it twice.
        /// </summary>
        private Dictionary<int, List<MsgListener>> listeners = new Dictionary<int, List<MsgListener>>();


        /// <summary>
        /// Holds reply callbacks keyed by the sequence number returned when the request was
        /// written.
        /// </summary>
        private Dictionary<int, MsgListener> callbacks = new Dictionary<int, MsgListener>();

        public delegate void MsgListener(ServerMessage serverMessage);

        public static bool Connected()
        {
            return NetUtil.Connected();
        }

        public void StartDownload(string url, string savePath, UnityAction<float> progressNotify, UnityAction<bool> finishCallBack)
        {
            StartCoroutine(Util.HttpUtil.DownloadFile(url, savePath, progressNotify, finishCallBack));
        }

        Thread receiveThread;
        public override IEnumerator PreInitialize0()
        {
            yield return 0;
            // The read loop blocks on the socket, so it runs on its own thread. It hands data to
            // the main thread only through NetUtil's queue and flags.
            receiveThread = new Thread(ListenMsg);
            receiveThread.Start();
            StartCoroutine(PollData());
            PreInitializeFinish();
        }

        private void ListenMsg()
        {
            NetUtil.InitNet();
            NetUtil.StartReceiveMsg();
        }

        //注册消息监听
        public static void RegisterListener(int msgId, MsgListener listener)
        {
            NetManager netManager = GameManager.instance.GetManager<NetManager>(typeof(NetManager), false);
            if (!netManager.listeners.ContainsKey(msgId))
            {
                netManager.listeners[msgId] = new List<MsgListener>();
            }
            netManager.listeners[msgId].Add(listener);
        }

        //发送消息
        public static int Write(int msgId, byte[] data)
        {
            return NetUtil.WriteProto(msgId, data);
        }


        //发送消息
        public static bool WriteProto(int msgId, IMessage message, MsgListener callback, UnityAction failCallback = null)
        {
            MemoryStream ms = new MemoryStream();
            CodedOutputStream cs = new CodedOutputStream(ms);

            message.WriteTo(cs);
            // CodedOutputStream buffers its output, so it must be flushed before the
            // MemoryStream's bytes are taken.
            cs.Flush();
            //write 发送会返回一个消息序号 msgSeq  - 唯一 通过msgSeq 确定相应类型的消息返回
            //客户端发送消息 发送完消息 生成消息seq
            //服务器端收到消息后 消息sevreMsg 消息携带 输入的seq
            int seq = Write(msgId, ms.ToArray());
            // NetUtil numbers frames from 1, so any positive seq means the frame was written. -1
            // means the link is not up or the write threw.
            if (seq > 0)
            {
                if (callback != null)
                {
                    // The callback is registered only after a successful write, so a failed send
                    // leaves no callback waiting.
                    GameManager.GetNetManager().callbacks[seq] = callback;

                }
            }
            else
            {
                //网络连接断开
                EventManager.GetInst().DispatchEvent(GameEventType.Offline, null);
                if (failCallback != null)
                {
                    failCallback();
                }
            }

            return seq > 0;
        }

        //发送消息
        public static void WriteProto(int msgId, MsgListener callback)
        {
        }

        //发送消息
        public static bool WriteProto(int msgId, IMessage message)
        {
            return WriteProto(msgId, message, null);
        }


        IEnumerator PollData()
        {
            while (true)
            {
                // Flags are set by the network thread and cleared here, turning them into
                // main-thread events Offline and ReconnectSucc.
                if (NetUtil.newDisconnect)
                {
                    GameManager.GetEventManager().DispatchEvent(GameEventType.Offline, null);
                    NetUtil.newDisconnect = false;
                }
                if (NetUtil.newReconnect)
                {
                    GameManager.GetEventManager().DispatchEvent(EventType.ReconnectSucc, null);
                    NetUtil.newReconnect = false;
                }
                // The null check covers the frames before the network thread has created the queue
                // in InitNet.
                if (NetUtil.msgQueue != null && NetUtil.msgQueue.TryDequeue(out ServerMessage serverMessage))
                {
                    GameManager.GetEventManager().DispatchNetEvent(serverMessage.MsgId, GameUtil.Hash("serverMessage", serverMessage));
                    // Sequence numbers start at 1, so seq 0 never matches a request. Listeners
                    // have already received the message through the net event above.
                    if (serverMessage.MsgSeq != 0 && callbacks.ContainsKey(serverMessage.MsgSeq))
                    {
                        callbacks[serverMessage.MsgSeq](serverMessage);
                        callbacks.Remove(serverMessage.MsgSeq);
                    }
                }
                yield return 0;
            }
        }

        void OnDestroy()
        {
            // Clears the loop flag before disposing the client, so the reader thread ends after its
            // current pass (.NET has no Thread.Abort).
            NetUtil.gameOn = false;
            NetUtil.client?.Dispose();
        }
    }
}
