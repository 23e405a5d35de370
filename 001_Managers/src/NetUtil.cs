/*
 * Holds the static TCP client and the framing used with the game server. Each frame is a 4-byte
 * big-endian length, then a 4-byte message id, a 4-byte sequence number and the protobuf body; the
 * length counts the id, sequence and body but not itself. StartReceiveMsg runs on a background
 * thread, reading frames into msgQueue. Whenever the client is missing or disconnected, it
 * reconnects and sets newDisconnect and newReconnect for the main thread to pick up. WriteProto
 * stamps each outgoing frame with the next sequence number. DebugConnect drops the link and keeps
 * it down until it is called with true.
 */
using Google.Protobuf;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Util;

namespace Managers
{
    public class NetUtil
    {
        /// <summary>
        /// Holds the next sequence number to send. It starts at 1, so any value above 0 returned by
        /// WriteProto means success.
        /// </summary>
        private static int msgSeq = 1;

        public static TcpClient client;

        public static bool gameOn = false;

        /// <summary>
        /// Records whether the link was up at the last check. It gates writes and decides whether a
        /// reconnect attempt first reports a drop.
        /// </summary>
        public static bool wasConnected = false;

        public static bool newDisconnect = false;

        public static bool newReconnect = false;
        public static ConcurrentQueue<ServerMessage> msgQueue;

        static bool debugDisconnect = false; // 网络调试代码

        public static void DebugConnect(bool connect)
        {
            // While debugDisconnect is true, the receive loop sleeps in one-second steps instead
            // of reconnecting. Calling with true lets the next pass reconnect.
            debugDisconnect = !connect;
            if (!connect)
            {
                newDisconnect = true;
                client?.Close();
                client?.Dispose();
                client = null;
                wasConnected = false;
            }
        }


        public static bool InitNet()
        {
            bool connected = false;
            try
            {
                gameOn = true;
                // A fresh queue replaces any earlier one, so messages left over from a previous
                // start are dropped.
                msgQueue = new ConcurrentQueue<ServerMessage>();
                client = new TcpClient();
                // Blocks until the connection is made or refused. On failure, the receive loop
                // retries later.
                client.Connect(IPAddress.Parse(GameConfig.SERVER_IP), 8000);
                connected = true;
                wasConnected = true;
                Debug.Log("client.Connected = " + client.Connected);
            }
            catch
            {
                wasConnected = false;
            }


            return connected;

        }

        public static bool Connected()
        {
            return client != null && client.Connected;
        }


        public static void StartReceiveMsg()
        {
            while (gameOn)
            {
                int msgLength = -1;
                if (client != null)
                {
                    // ReadInt gives -1 only when the read throws; the link check below then
                    // decides whether to reconnect.
                    msgLength = ReadInt();
                    if (msgLength != -1)
                    {
                        bool received = false;
                        try
                        {
                            ReadProto(msgLength);
                            received = true;
                        }
                        catch (Exception e)
                        {
                            Debug.Log(e);
                            // A bad or cut-off frame (a closed stream reads as zeros) drops the link,
                            // so the check below reconnects.
                            client.Close();
                        }
                        if (received)
                        {
                            continue;
                        }
                    }
                }

                if (client == null || !client.Connected)
                {
                    if (debugDisconnect)
                    {
                        Thread.Sleep(1000);
                    }
                    else
                    {
                        try
                        {
                            client?.Close();
                            client = new TcpClient();
                            // Waits at most 10000 ms for the connection, then reads the outcome
                            // from client.Connected.
                            client.BeginConnect(IPAddress.Parse(GameConfig.SERVER_IP), 8000, null, null).AsyncWaitHandle.WaitOne(10000);
                            // After a drop, a reconnect attempt first reports the drop and then,
                            // if it worked, the recovery. The main thread therefore sees Offline
                            // before ReconnectSucc.
                            if (wasConnected)
                            {
                                newDisconnect = true;
                            }
                            wasConnected = client.Connected;
                            if (wasConnected)
                            {
                                newReconnect = true;
                            }
                        }
                        catch (Exception e)
                        {
                            LogUtil.Log(e.ToString(), "NetManager");
                        }
                    }
                }
                else
                {
                    wasConnected = true;
                }
            }
        }

        /// <summary>
        /// Loops because one Read may return fewer bytes than asked for. At end of stream it stops
        /// early, and the rest of the buffer stays zero.
        /// </summary>
        static void ReadFully(byte[] buffer, int length)
        {
            NetworkStream stream = client.GetStream();
            int offset = 0;
            while (offset < length)
            {
                int read = stream.Read(buffer, offset, length - offset);
                if (read <= 0)
                {
                    break;
                }
                offset += read;
            }
        }

        public static int ReadInt()
        {
            byte[] intBytes = new byte[4];
            try
            {
                ReadFully(intBytes, 4);
            }
            catch
            {
                return -1;
            }
            int data = 0;
            for (int i = 0; i < 4; i++)
            {
                // The bytes are read big-endian: 00 00 01 02 gives 0x0102 = 258.
                data += intBytes[i] << ((3 - i) * 8);
            }
            return data;
        }

        public static string ReadStr(int length)
        {
            byte[] bytes = new byte[length];
            client.GetStream().Read(bytes, 0, length);
            return Encoding.UTF8.GetString(bytes);
        }

        public static void ReadProto(int length)
        {
            // The length must cover at least the id and the sequence number. A closed stream reads
            // as length 0 and ends up here.
            if (length < 4 + 4)
            {
                throw new InvalidDataException("message length " + length);
            }
            int msgId = ReadInt();
            int seq = ReadInt();
            // For a length of 18, the body is 18 - 8 = 10 bytes.
            byte[] bytes = ReadBody(length - 4 - 4);
            ServerMessage serverMessage = new ServerMessage();
            serverMessage.MsgId = msgId;
            serverMessage.MsgSeq = seq;
            serverMessage.MsgBody = bytes;
            msgQueue.Enqueue(serverMessage);
        }

        static byte[] ReadBody(int length)
        {
            if (length == 0)
            {
                return new byte[0];
            }
            NetworkStream stream = client.GetStream();
            using (MemoryStream body = new MemoryStream())
            {
                byte[] chunk = new byte[4096];
                int remaining = length;
                while (remaining > 0)
                {
                    // Reads in chunks of at most 4096 bytes and throws at end of stream, so a
                    // cut-off body never reaches the queue.
                    int read = stream.Read(chunk, 0, Math.Min(chunk.Length, remaining));
                    if (read <= 0)
                    {
                        throw new EndOfStreamException();
                    }
                    body.Write(chunk, 0, read);
                    remaining -= read;
                }
                return body.ToArray();
            }
        }

        public static void WriteStr(string data)
        {
            Write(Encoding.UTF8.GetBytes(data));
        }

        public static int WriteProto(int msgId, byte[] data)
        {
            if (!wasConnected)
            {
                return -1;
            }
            try
            {
                // A 10-byte body is announced as length 18, matching what ReadProto subtracts.
                WriteInt(data.Length + 4 + 4);
                WriteInt(msgId);
                WriteInt(msgSeq);

                Write(data);
                // Returns the number used for this frame, then advances the counter for the next
                // one.
                return msgSeq++;
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
            return -1;
        }

        public static void Write(byte[] data)
        {
            client.GetStream().Write(data, 0, data.Length);
        }

        public static void WriteInt(int data)
        {
            byte[] intBytes = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                // Writes the lowest byte last, so 258 goes out as 00 00 01 02, the order ReadInt
                // expects.
                intBytes[3 - i] = (byte)(data & 0xff);
                data = data >> 8;
            }
            client.GetStream().Write(intBytes, 0, 4);
        }
    }

    public class ServerMessage
    {
        public int MsgId { get; set; }
        public byte[] MsgBody { get; set; }

        public int MsgSeq { get; set; }

        public bool IsFail { get; set; }
    }
}
