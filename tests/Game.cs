using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Google.Protobuf;
using Managers;
using Nice.Proto;
using Player;
using Splendor;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the Player does (starting scene, GameManager, hot-update load of Splendor)
/// and plays it through the Player's typed commands.
/// </summary>
public static class Game
{
    public static readonly List<string> Log = new List<string>();
    private static readonly string DataRoot = Path.Combine(Path.GetTempPath(), "splendor-tests");

    static Game()
    {
        if (Directory.Exists(DataRoot))
        {
            Directory.Delete(DataRoot, true);
        }
        // The tests use the Splendor types they reference, so that copy is loaded first and the
        // prefabs find their components in it.
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Splendor.SplendorGame).TypeHandle);
    }

    /// <summary>Boots with a fresh data folder (or the given one) and the given options (e.g. net) and runs until the game settles.</summary>
    public static string Boot(string ctrl = "MainMenuLoader", string data = null, StartOptions options = null)
    {
        Quit();
        Log.Clear();
        data ??= Path.Combine(DataRoot, Guid.NewGuid().ToString("N"));
        Engine.LogSink = line => Log.Add(line);
        options ??= new StartOptions();
        options.Ctrl = ctrl;
        options.Data = data;
        StartScene.Build(options);
        Program.Settle(0);
        return data;
    }

    /// <summary>Runs a typed command as the Player does.</summary>
    public static void Do(string command)
    {
        Program.Run(command);
    }

    public static IEnumerable<string> Errors => Log.Where(l => l.StartsWith("Exception:"));

    public static GameObject Find(string path)
    {
        return GameObject.Find("Canvas/" + path);
    }

    public static T Ui<T>() where T : Component
    {
        return GameObject.Find("Canvas/UIRoot").GetComponentsInChildren<T>(true).FirstOrDefault();
    }

    public static string Text(string path)
    {
        return Find(path).GetComponent<TMPro.TMP_Text>().text;
    }

    public static bool Shown(string path)
    {
        return Find(path) != null && Find(path).activeInHierarchy;
    }

    public static bool Interactable(string path)
    {
        return Find(path).GetComponent<UnityEngine.UI.Button>().interactable;
    }

    /// <summary>Taps the object as a typed `click` of its path would (with `name#n` where siblings share its name).</summary>
    public static void Click(Component c)
    {
        List<string> names = new List<string>();
        for (Transform t = c.transform; t.name != "Canvas"; t = t.parent)
        {
            List<Transform> same = Enumerable.Range(0, t.parent.childCount).Select(t.parent.GetChild).Where(s => s.name == t.name).ToList();
            names.Insert(0, same.Count > 1 ? t.name + "#" + (same.IndexOf(t) + 1) : t.name);
        }
        Do("click " + string.Join("/", names));
    }

    private const string Oper = "UIRoot/SplendorGameUI(Clone)/operateArea/Game/";

    private static IEnumerable<FoodCard> Cards()
    {
        return Ui<SplendorGameUI>().FoodAreaDictionary.Values.SelectMany(row => row)
            .Concat(Enumerable.Range(0, 3).Select(i => Ui<SplendorGameUI>().GetStoreArea().GetCard(i)))
            .Where(c => c != null);
    }

    /// <summary>One step of the player: claim an offered noble, give back an element, buy the best card it can, or take elements.</summary>
    public static void PlayStep()
    {
        SplendorGameUI ui = Ui<SplendorGameUI>();
        if (ui.CurrentStatus is PickNobleOperateStatus)
        {
            foreach (NobleItem noble in ui.GetNobleArea().GetComponentsInChildren<NobleItem>())
            {
                if (ui.CurrentStatus is PickNobleOperateStatus)
                {
                    Click(noble);
                }
            }
            return;
        }
        if (ui.CurrentStatus is ReturnElementOperateStatus)
        {
            Click(ui.ResItems.Values.OrderByDescending(r => r.ElementNum).First().transform.Find("subBtn"));
            return;
        }
        FoodCard buy = Cards().Where(ui.CanBuy).OrderByDescending(c => c.Food.GetConfig().score).FirstOrDefault();
        if (buy != null)
        {
            Click(buy);
            Do("click " + Oper + "foodOperArea/buyBtn");
        }
        else
        {
            List<FoodElementStack> stacks = ui.FoodElementStacks.Values.Where(s => s.FoodElementId != 6 && s.Elements.Count > 0)
                .OrderBy(s => ui.PlayerInfo.FoodElementNum(s.FoodElementId)).ToList();
            FoodElementStack tall = stacks.FirstOrDefault(s => s.Elements.Count >= 3);
            if (stacks.Count < 3 && tall != null)
            {
                Click(tall.Peek());
                Click(tall.Peek());
            }
            else if (stacks.Count < 3)
            {
                Click(Cards().First());
                Do("click " + Oper + "foodOperArea/storeBtn");
            }
            else
            {
                stacks.Take(3).ToList().ForEach(s => Click(s.Peek()));
            }
        }
        Do("click " + Oper + "confirmBtn");
    }

    /// <summary>Ends the program as quitting does (its socket closes) and waits for its reader thread to end, so it cannot read the next start's socket.</summary>
    public static void Quit()
    {
        NetManager net = GameManager.instance?.GetComponentInChildren<NetManager>(true);
        Thread reader = net == null ? null : (Thread)typeof(NetManager).GetField("receiveThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(net);
        Engine.Reset();
        reader?.Join();
        Thread.Sleep(100);
        NetUtil.newReconnect = NetUtil.newDisconnect = false;
    }

    public static bool Within(Func<bool> done)
    {
        for (Stopwatch clock = Stopwatch.StartNew(); clock.ElapsedMilliseconds < 5000; Thread.Sleep(10))
        {
            if (done())
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>Runs the game until the condition holds: the server and a peer work in real time.</summary>
    public static void Until(Func<bool> done, int seconds = 15)
    {
        for (System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew(); !done(); System.Threading.Thread.Sleep(20))
        {
            Assert.True(clock.ElapsedMilliseconds < seconds * 1000, "timed out");
            Do("wait 0.1");
        }
    }
}

/// <summary>
/// A second player for online tests: a guest on its own socket to the game server stand-in on 127.0.0.1:8000,
/// writing and reading frames as NetUtil does.
/// </summary>
public sealed class Peer
{
    public readonly TcpClient Client = new TcpClient("127.0.0.1", 8000);
    public readonly int Id;
    /// <summary>Passes each own turn (20002) as soon as it comes.</summary>
    public bool AutoSkip;
    private readonly List<(int MsgId, int Seq, byte[] Body)> frames = new List<(int, int, byte[])>();
    private int seq;

    public Peer()
    {
        new Thread(Read) { IsBackground = true }.Start();
        Id = GuestLoginResp.Parser.ParseFrom(Call(ProtoMessageID.GuestLogin, new GuestLoginReq())).GuestId;
    }

    public int Send(int msgId, IMessage msg)
    {
        byte[] body = msg.ToByteArray();
        byte[] frame = new byte[12 + body.Length];
        BinaryPrimitives.WriteInt32BigEndian(frame, 8 + body.Length);
        BinaryPrimitives.WriteInt32BigEndian(frame.AsSpan(4), msgId);
        int sent = Interlocked.Increment(ref seq);
        BinaryPrimitives.WriteInt32BigEndian(frame.AsSpan(8), sent);
        body.CopyTo(frame, 12);
        lock (Client)
        {
            Client.GetStream().Write(frame);
        }
        return sent;
    }

    /// <summary>Sends a request and returns the body of its reply.</summary>
    public byte[] Call(int msgId, IMessage msg)
    {
        int sent = Send(msgId, msg);
        return Take(f => f.Seq == sent).Body;
    }

    /// <summary>The next pushed message with the id (and matching), taken out of what was received.</summary>
    public T Wait<T>(int msgId, MessageParser<T> parser, Func<T, bool> match = null) where T : IMessage<T>
    {
        return parser.ParseFrom(Take(f => f.Seq == 0 && f.MsgId == msgId && (match == null || match(parser.ParseFrom(f.Body)))).Body);
    }

    public bool Has(int msgId)
    {
        lock (frames)
        {
            return frames.Any(f => f.MsgId == msgId);
        }
    }

    public GameLogicBroadcastInfo Broadcast(int gameMsgId, Func<GameLogicBroadcastInfo, bool> match = null)
    {
        return Wait(ProtoMessageID.GameLogicBroadcastInfo, GameLogicBroadcastInfo.Parser, b => b.MsgId == gameMsgId && (match == null || match(b)));
    }

    private (int MsgId, int Seq, byte[] Body) Take(Func<(int MsgId, int Seq, byte[] Body), bool> match)
    {
        for (Stopwatch clock = Stopwatch.StartNew(); clock.ElapsedMilliseconds < 10000; Thread.Sleep(10))
        {
            lock (frames)
            {
                int i = frames.FindIndex(f => match(f));
                if (i >= 0)
                {
                    var frame = frames[i];
                    frames.RemoveAt(i);
                    return frame;
                }
            }
        }
        throw new TimeoutException("no such message for player " + Id);
    }

    private void Read()
    {
        byte[] head = new byte[12];
        try
        {
            NetworkStream stream = Client.GetStream();
            while (true)
            {
                stream.ReadExactly(head);
                byte[] body = new byte[BinaryPrimitives.ReadInt32BigEndian(head) - 8];
                stream.ReadExactly(body);
                int msgId = BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(4));
                lock (frames)
                {
                    frames.Add((msgId, BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(8)), body));
                }
                var turn = msgId == ProtoMessageID.GameLogicBroadcastInfo ? GameLogicBroadcastInfo.Parser.ParseFrom(body).PlayerStartOperate : null;
                if (AutoSkip && turn != null && turn.PlayerId == Id)
                {
                    Send(ProtoMessageID.PlayerOperateReq, new PlayerOperate { IsSkip = true, StepId = turn.StepId });
                }
            }
        }
        catch (Exception)
        {
        }
    }
}
