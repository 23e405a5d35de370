/*
 * Keeps player data in three places: an in-memory cacheData map for the session (such as the
 * player id), thin PlayerPrefs wrappers for small values, and protobuf messages written as binary
 * files in persistentDataPath. Files are named "{TypeName}_{name}.bin". The overloads without a
 * name use the cached player id, which reads as 0 before any login. LoginGuest fills that id from
 * the server and keeps it in PlayerPrefs for the next guest login.
 */
using Google.Protobuf;
using Nice.Proto;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using Util;


namespace Managers
{
    

    public class DataManager : IManager
    {

        /// <summary>
        /// Session-only values by key; they are lost on restart.
        /// </summary>
        private Dictionary<string, object> cacheData = new Dictionary<string, object>();
        /// <summary>
        /// Last parsed message per file name, filled by Load.
        /// </summary>
        private Dictionary<String, IMessage> localData = new Dictionary<string, IMessage>();

        public const string CACHE_PLAYER_ID = "playerId";
        public const string CACHE_PLAYER_INFO = "playerInfo";
        public const string LOCAL_NEED_SYNC_PLAYER_INFO = "needSyncPlayerInfo";
        public const string GUIDE_FINISH = "guideFinish";
        public const string GUEST_PLAYER_ID = "guestPlayerId"; 

        public override IEnumerator PreInitialize0()
        {
            yield return 0;
            PreInitializeFinish();
        }

        public void LoginGuest(UnityAction<int> callback)
        {
            // GetInt returns 0 when no guest id was stored, and that 0 is what a first login
            // sends.
            int guestId = PlayerPrefs.GetInt(GUEST_PLAYER_ID);
            NetManager.WriteProto(ProtoMessageID.GuestLogin,
                            new GuestLoginReq { GuestId = guestId },
                            msg =>
                            {
                                GuestLoginResp resp = GuestLoginResp.Parser.ParseFrom(msg.MsgBody);

                                // The id goes both to the session cache, where the Save and Load
                                // overloads read it, and to PlayerPrefs for the next launch.
                                cacheData[CACHE_PLAYER_ID] = resp.GuestId;
                                PlayerPrefs.SetInt(GUEST_PLAYER_ID, resp.GuestId);
                                callback.Invoke(resp.GuestId);
                            },
                            () =>
                            {
                                // On failure the caller receives 0, the same id FindCacheData
                                // reports before login.
                                callback.Invoke(0);
                            }
                        );
        }

        public void PutCacheData(string key, object val)
        {
            cacheData[key] = val;
        }


        public string GetLocalData(string key)
        {
            string result = PlayerPrefs.GetString(key);

            LogUtil.Log("GetLocalData : " + key + " = " + result, "DataManager");
            return result;
        }

        public int GetLocalDataInt(string key)
        {
            int result = PlayerPrefs.GetInt(key, 0);
            LogUtil.Log($"GetLocalData : {key} = {result}", "DataManager");
            return result;
        }


        public void SetLocalData(string key, string val)
        {
            PlayerPrefs.SetString(key, val);
            LogUtil.Log("SetLocalData : " + key + " = " + val, "DataManager");
            PlayerPrefs.Save();
        }

        public void SetLocalDataInt(string key, int val)
        {
            PlayerPrefs.SetInt(key, val);
            LogUtil.Log($"SetLocalData : {key} = {val}", "DataManager");
            PlayerPrefs.Save();
        }

        /// <summary>
        /// A missing player id yields a boxed 0 instead of null, so the (int) casts in Save, Load
        /// and LoadLocal work before login. Any other missing key yields null.
        /// </summary>
        public object FindCacheData(string key)
        {
            if (cacheData.ContainsKey(key))
            {
                return cacheData[key];
            }
            else if (key.Equals(CACHE_PLAYER_ID))
            {
                return 0;
            }
            return null;
        }

        public void Save<T>(string name, T msg) where T : IMessage
        {
            // The name comes from the runtime message type: a message of type Foo saved as "7"
            // goes to Foo_7.bin. Load must be given the same Type for the round trip to find it.
            string fileName = msg.GetType().Name + "_" + name + ".bin";
            // The old file is deleted first because FileMode.OpenOrCreate does not truncate.
            // Without this, a shorter message would leave stale bytes of the previous one at the
            // end.
            File.Delete($"{Application.persistentDataPath}/{fileName}");
            using (var file = new FileStream($"{Application.persistentDataPath}/{fileName}", FileMode.OpenOrCreate))
            using (var output = new CodedOutputStream(file))
            {
                msg.WriteTo(output);
                output.Flush();
            }
        }

        public void Save<T>(T msg) where T : IMessage
        {
            int id = (int)GameManager.GetDataManager().FindCacheData(CACHE_PLAYER_ID);
            Save(id.ToString(), msg);
        }

        public void Load<T>(string name, Type type, MessageParser parser, ref T outData) where T : IMessage
        {
            string fileName = type.Name + "_" + name + ".bin";
            // With no file, a non-null outData is written as the initial record and then read
            // back. A null outData leaves everything untouched.
            if (!HaveRecord(name, type))
            {
                if (outData != null)
                {
                    Save(name, outData);
                }
                else
                {
                    return;
                }
            }

            using (var file = new FileStream($"{Application.persistentDataPath}/{fileName}", FileMode.OpenOrCreate))
            {
                try
                {
                    var data = (T)parser.ParseFrom(file);
                    localData[fileName] = data;
                    outData = data;
                }
                catch (Exception ex)
                {
                    LogUtil.Warn(ex.ToString(), "DataManager");
                }
            }


        }

        /// <summary>
        /// Per-type counter in PlayerPrefs under "IdGen_" plus the type's full name. The first call
        /// returns 1 and the next 2. PlayerPrefs.Save is not called here.
        /// </summary>
        public int CreateLocalDataId(Type type)
        {
            int id = PlayerPrefs.GetInt($"IdGen_{type}", 0);
            PlayerPrefs.SetInt($"IdGen_{type}", id + 1);
            return id + 1;
        }

        public void Load<T>(Type type, MessageParser parser, ref T outData) where T : IMessage
        {
            int id = (int)GameManager.GetDataManager().FindCacheData(CACHE_PLAYER_ID);
            Load(id.ToString(), type, parser, ref outData);

        }

        /// <summary>
        /// Returns the stored record, or the default (saved as the record) when there is none.
        /// </summary>
        public T Load<T>(string name, Type type, MessageParser parser, T defaultValue, bool _) where T : IMessage
        {
            Load(name, type, parser, ref defaultValue);
            return defaultValue;
        }

        /// <summary>
        /// Reads the current player's record; false when there is none.
        /// </summary>
        public bool LoadLocal<T>(out T outData) where T : IMessage<T>, new()
        {
            int id = (int)FindCacheData(CACHE_PLAYER_ID);
            return LoadLocal(id.ToString(), out outData);
        }

        /// <summary>
        /// Reads the record stored under name; false when there is none.
        /// </summary>
        public bool LoadLocal<T>(string name, out T outData) where T : IMessage<T>, new()
        {
            // outData is a fresh empty message even when false is returned.
            outData = new T();
            if (!HaveRecord(name, typeof(T)))
            {
                return false;
            }
            // The parser comes from the message's own descriptor, so callers need not pass one.
            Load(name, typeof(T), outData.Descriptor.Parser, ref outData);
            return true;
        }


        public static bool HaveRecord(string name, Type type)
        {
            string fileName = type.Name + "_" + name + ".bin";
            return File.Exists($"{Application.persistentDataPath}/{fileName}");
        }


        public static DataManager GetInst()
        {
            return GameManager.instance.GetManager<DataManager>(typeof(DataManager), false);
        }

        /// <summary>
        /// Only files directly in persistentDataPath are removed; subfolders are not searched.
        /// PlayerPrefs and the in-memory maps stay as they are. Any error ends the loop and is only
        /// logged.
        /// </summary>
        public static void ClearData()
        {
            string persistentDataPath = Application.persistentDataPath ?? "";
            try
            {

                string[] files = Directory.GetFiles(persistentDataPath);
                // 循环遍历文件数组并删除每个文件
                foreach (string file in files)
                {
                    File.Delete(file);
                    LogUtil.Log("已删除文件: " + file);
                }

                LogUtil.Log("已成功删除目录下的全部文件。");
            }
            catch (Exception ex)
            {
                LogUtil.Log("发生错误: " + ex.Message);
            }
        }



    }
}
