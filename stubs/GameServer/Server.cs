// Stand-in for the game's server: TCP frames as NetUtil reads and writes them, players, rooms and matching.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Google.Protobuf;
using Nice.Proto;

namespace GameServer
{
    public class Player
    {
        public int Id;
        public string Name;
        public string Avatar = "Avatar_1";
        public Conn Conn;
        public Room Room;
        public int MatchMask;
        public MatchGroup Group;
        public Game Game;

        public PlayerInfo Info()
        {
            return new PlayerInfo { PlayerId = Id, PlayerName = Name, Avatar = Avatar, Lv = 1 };
        }
    }

    public class Conn
    {
        public TcpClient Client;
        public NetworkStream Stream;
        public Player Player;
        /// <summary>A ReconnectGameReq that came before ReconnectReq bound this socket: its seq (0 = none) and broadcast id.</summary>
        public int PendingSeq;
        public int PendingBroadcastId;
    }

    public class Room
    {
        public string Pwd;
        public int MasterId;
        public Player[] Seats = new Player[4];
        public bool[] Ready = new bool[4];
    }

    public class MatchGroup
    {
        public int Id;
        public List<Player> Players;
        public HashSet<int> Confirmed = new HashSet<int>();
    }

    /// <summary>
    /// Listens on 127.0.0.1:port; every frame is handled under one lock. Players, rooms, games and
    /// finished games (replays) live in memory while it runs.
    /// </summary>
    public class Server
    {
        private readonly object Sync = new object();
        public int OperateTime;
        public string JsonDir;
        private readonly Dictionary<int, Player> players = new Dictionary<int, Player>();
        private readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
        private readonly List<Player> queue = new List<Player>();
        private readonly List<Game> games = new List<Game>();
        private readonly List<Conn> conns = new List<Conn>();
        internal readonly List<GameReplayInfo> ReplayInfos = new List<GameReplayInfo>();
        public readonly Dictionary<int, GameReplay> Replays = new Dictionary<int, GameReplay>();
        private int nextPlayerId = 1001;
        private int nextGameId = 1;
        private int nextGroupId = 1;
        private TcpListener listener;
        private bool running;

        public Server(int operateTime = 30000)
        {
            OperateTime = operateTime;
            JsonDir = FindJsons();
        }

        public void Start(int port = 8000)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            running = true;
            new Thread(Accept) { IsBackground = true }.Start();
            new Thread(Tick) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            lock (Sync)
            {
                running = false;
                listener.Stop();
                foreach (var c in conns.ToList())
                {
                    c.Client.Close();
                }
            }
        }

        private static string FindJsons()
        {
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                string dir = Path.Combine(d.FullName, "StreamingAssets", "Jsons");
                if (Directory.Exists(dir))
                {
                    return dir;
                }
            }
            return Path.Combine("StreamingAssets", "Jsons");
        }

        public static void Log(string line)
        {
            Console.WriteLine("[GameServer] " + line);
        }

        private void Accept()
        {
            while (running)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                client.NoDelay = true;
                var c = new Conn { Client = client, Stream = client.GetStream() };
                lock (Sync)
                {
                    conns.Add(c);
                }
                new Thread(() => Serve(c)) { IsBackground = true }.Start();
            }
        }

        private void Tick()
        {
            while (running)
            {
                Thread.Sleep(100);
                lock (Sync)
                {
                    foreach (var g in games.ToList())
                    {
                        g.Tick();
                    }
                    games.RemoveAll(g => g.Ended);
                }
            }
        }

        /// <summary>Reads frames (int32 BE length = 8 + body, msgId, seq, body) until the socket closes or a frame is short.</summary>
        private void Serve(Conn c)
        {
            byte[] head = new byte[12];
            try
            {
                while (true)
                {
                    c.Stream.ReadExactly(head, 0, 4);
                    int length = BinaryPrimitives.ReadInt32BigEndian(head);
                    if (length < 8)
                    {
                        break;
                    }
                    c.Stream.ReadExactly(head, 4, 8);
                    byte[] body = new byte[length - 8];
                    c.Stream.ReadExactly(body, 0, body.Length);
                    int msgId = BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(4));
                    int seq = BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(8));
                    lock (Sync)
                    {
                        try
                        {
                            Handle(c, msgId, seq, body);
                        }
                        catch (Exception e)
                        {
                            Log("msg " + msgId + ": " + e.Message);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            lock (Sync)
            {
                conns.Remove(c);
                c.Client.Close();
                Player p = c.Player;
                if (p != null && p.Conn == c)
                {
                    p.Conn = null;
                    LeaveRoom(p);
                    CancelMatch(p);
                    Log("player " + p.Id + " disconnected");
                }
            }
        }

        private void Write(Conn c, int msgId, int seq, IMessage msg)
        {
            byte[] body = msg.ToByteArray();
            byte[] frame = new byte[12 + body.Length];
            BinaryPrimitives.WriteInt32BigEndian(frame, 8 + body.Length);
            BinaryPrimitives.WriteInt32BigEndian(frame.AsSpan(4), msgId);
            BinaryPrimitives.WriteInt32BigEndian(frame.AsSpan(8), seq);
            body.CopyTo(frame, 12);
            try
            {
                c.Stream.Write(frame);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>A push (seq 0) to the player's socket, if it has one.</summary>
        public void Push(Player p, int msgId, IMessage msg)
        {
            if (p.Conn != null)
            {
                Write(p.Conn, msgId, 0, msg);
            }
        }

        private void Bind(Conn c, Player p)
        {
            if (p.Conn != null && p.Conn != c)
            {
                p.Conn.Player = null;
            }
            p.Conn = c;
            c.Player = p;
            if (c.PendingSeq != 0)
            {
                ReplyMissed(c, c.PendingSeq, c.PendingBroadcastId);
                c.PendingSeq = 0;
            }
        }

        /// <summary>The player with a positive id (made with that id if unknown, e.g. after a server restart); id 0 gives a new player.</summary>
        private Player GetPlayer(int id)
        {
            if (id > 0 && players.TryGetValue(id, out Player known))
            {
                return known;
            }
            if (id <= 0)
            {
                id = nextPlayerId;
            }
            nextPlayerId = Math.Max(nextPlayerId, id + 1);
            var p = new Player { Id = id, Name = "Player" + id };
            players[id] = p;
            return p;
        }

        private void ReplyMissed(Conn c, int seq, int broadcastId)
        {
            var resp = new ReconnectGameResp();
            Game g = c.Player.Game;
            if (g != null)
            {
                resp.BroadcastList.Add(g.Since(broadcastId));
            }
            Write(c, ProtoMessageID.ReconnectGameReq, seq, resp);
        }

        private void Handle(Conn c, int msgId, int seq, byte[] body)
        {
            Player p = c.Player;
            switch (msgId)
            {
                case ProtoMessageID.GuestLogin:
                    int guestId = GuestLoginReq.Parser.ParseFrom(body).GuestId;
                    p = GetPlayer(guestId);
                    Bind(c, p);
                    Log("guest login " + guestId + " -> " + p.Id);
                    Write(c, msgId, seq, new GuestLoginResp { GuestId = p.Id });
                    return;
                case ProtoMessageID.TapLoginReq:
                    var tap = TapLoginReq.Parser.ParseFrom(body);
                    p = GetPlayer(tap.PlayerId);
                    if (tap.Name != "")
                    {
                        p.Name = tap.Name;
                    }
                    Bind(c, p);
                    Log("tap login " + p.Id + " " + p.Name);
                    Write(c, msgId, seq, new TapLoginResp { PlayerId = p.Id });
                    return;
                case ProtoMessageID.ReconnectReq:
                    p = GetPlayer(ReconnectReq.Parser.ParseFrom(body).PlayerId);
                    Log("reconnect " + p.Id);
                    Bind(c, p);
                    return;
                case ProtoMessageID.ReconnectGameReq:
                    int broadcastId = ReconnectGameReq.Parser.ParseFrom(body).BroadcastId;
                    if (p == null)
                    {
                        c.PendingSeq = seq;
                        c.PendingBroadcastId = broadcastId;
                    }
                    else
                    {
                        ReplyMissed(c, seq, broadcastId);
                    }
                    return;
            }
            if (p == null)
            {
                return;
            }
            switch (msgId)
            {
                case ProtoMessageID.ChangePlayerInfoReq:
                    var change = ChangePlayerInfoReq.Parser.ParseFrom(body);
                    p.Name = change.PlayerName;
                    p.Avatar = change.Avatar;
                    Log("player " + p.Id + " is now " + p.Name + " / " + p.Avatar);
                    break;
                case ProtoMessageID.MainMenuInfoReq:
                    Write(c, msgId, seq, new MainMenuInfoResp { InGame = p.Game != null && p.Game.Running });
                    break;
                case ProtoMessageID.TryReconnectReq:
                    if (p.Game == null || !p.Game.Running)
                    {
                        break;
                    }
                    if (TryReconnectReq.Parser.ParseFrom(body).Reconnect)
                    {
                        Write(c, msgId, seq, new TryReconnectResp { GameInfo = p.Game.Snapshot(false) });
                    }
                    else
                    {
                        p.Game.Leave(p);
                    }
                    break;
                case ProtoMessageID.ReplayRecordsReq:
                    var records = new ReplayRecordsResp();
                    records.ReplayInfos.Add(ReplayInfos.Where(r => r.PlayerRankds.ContainsKey(p.Id)));
                    Write(c, msgId, seq, records);
                    break;
                case ProtoMessageID.ReplayInfoReq:
                    Replays.TryGetValue(ReplayInfoReq.Parser.ParseFrom(body).ReplayId, out GameReplay replay);
                    Write(c, msgId, seq, new ReplayInfoResp { GameReplay = replay });
                    break;
                case ProtoMessageID.RoomCreateReq:
                    JoinRoom(c, seq, p, CreateRoomReq.Parser.ParseFrom(body).Pwd);
                    break;
                case ProtoMessageID.RoomReadyReq:
                    if (p.Room != null)
                    {
                        int idx = Array.IndexOf(p.Room.Seats, p);
                        p.Room.Ready[idx] = RoomReadyReq.Parser.ParseFrom(body).Ready;
                        RoomChange(p.Room, idx, p, 3);
                    }
                    break;
                case ProtoMessageID.RoomKickReq:
                    Kick(p, RoomKickReq.Parser.ParseFrom(body).Idx);
                    break;
                case ProtoMessageID.RoomLeaveReq:
                    LeaveRoom(p);
                    break;
                case ProtoMessageID.StartGameReq:
                    StartRoomGame(p);
                    break;
                case ProtoMessageID.StartMatchReq:
                    var match = StartMatchReq.Parser.ParseFrom(body);
                    CancelMatch(p);
                    if (match.Operate == 1)
                    {
                        p.MatchMask = match.PlayerNumMask;
                        queue.Add(p);
                    }
                    Write(c, msgId, seq, new EmptyReq());
                    TryMatch();
                    break;
                case ProtoMessageID.MatchedConfirmReq:
                    var confirm = MatchedConfirmReq.Parser.ParseFrom(body);
                    if (confirm.Operate != 1)
                    {
                        // A decline leaves matching, also for a group another reject has broken.
                        queue.Remove(p);
                    }
                    if (p.Group != null && p.Group.Id == confirm.MatcherGourpId)
                    {
                        ConfirmMatch(p, confirm.Operate == 1);
                    }
                    break;
                case ProtoMessageID.GameStartReady:
                    p.Game?.SetReady(p);
                    break;
                case ProtoMessageID.PlayerOperateReq:
                    p.Game?.Operate(p.Id, PlayerOperate.Parser.ParseFrom(body));
                    break;
                case ProtoMessageID.CltSvrExitGame:
                    p.Game?.Leave(p);
                    break;
            }
        }

        /// <summary>A new pwd makes a room with this player as master; a known pwd seats the player in the first free seat.</summary>
        private void JoinRoom(Conn c, int seq, Player p, string pwd)
        {
            LeaveRoom(p);
            if (!rooms.TryGetValue(pwd, out Room r))
            {
                r = new Room { Pwd = pwd, MasterId = p.Id };
                rooms[pwd] = r;
            }
            int idx = Array.IndexOf(r.Seats, null);
            if (idx < 0)
            {
                return;
            }
            r.Seats[idx] = p;
            r.Ready[idx] = r.MasterId == p.Id;
            p.Room = r;
            Log("player " + p.Id + " sits in room " + pwd + " seat " + idx);
            RoomChange(r, idx, p, 1, p);
            var info = new RoomInfo { MasterId = r.MasterId };
            for (int i = 0; i < r.Seats.Length; i++)
            {
                if (r.Seats[i] != null)
                {
                    info.PlayerInfos.Add(SeatInfo(r, i));
                }
            }
            Write(c, ProtoMessageID.RoomCreateReq, seq, new RoomInfoNotify { Info = info });
        }

        private Nice.Proto.GamePlayerInfo SeatInfo(Room r, int idx)
        {
            return new Nice.Proto.GamePlayerInfo { PlayerInfo = r.Seats[idx].Info(), Ready = r.Ready[idx], Idx = idx };
        }

        /// <summary>Pushes RoomChangeInfo to every seated player but skip: type 1 join, 3 ready or master change, 2 removal.</summary>
        private void RoomChange(Room r, int idx, Player who, int type, Player skip = null)
        {
            var change = new RoomChangeInfo { Idx = idx, PlayerId = who.Id, Type = type, IsMaster = r.MasterId == who.Id };
            if (type != 2)
            {
                change.PlayerInfo = SeatInfo(r, idx);
            }
            foreach (var s in r.Seats)
            {
                if (s != null && s != skip)
                {
                    Push(s, ProtoMessageID.RoomChangeInfoNotify, change);
                }
            }
        }

        private void Kick(Player master, int idx)
        {
            Room r = master.Room;
            if (r == null || r.MasterId != master.Id || idx < 0 || idx >= r.Seats.Length || r.Seats[idx] == null || r.Seats[idx] == master)
            {
                return;
            }
            Player kicked = r.Seats[idx];
            RoomChange(r, idx, kicked, 2);
            r.Seats[idx] = null;
            kicked.Room = null;
        }

        /// <summary>Frees the player's seat; a leaving master hands the room to the first seated player, an empty room is dropped.</summary>
        private void LeaveRoom(Player p)
        {
            Room r = p.Room;
            if (r == null)
            {
                return;
            }
            int idx = Array.IndexOf(r.Seats, p);
            r.Seats[idx] = null;
            p.Room = null;
            RoomChange(r, idx, p, 2);
            int next = Array.FindIndex(r.Seats, s => s != null);
            if (next < 0)
            {
                rooms.Remove(r.Pwd);
            }
            else if (r.MasterId == p.Id)
            {
                r.MasterId = r.Seats[next].Id;
                r.Ready[next] = true;
                RoomChange(r, next, r.Seats[next], 3);
            }
        }

        /// <summary>The room's master starts the room's game; a player in no room (MatchTest, GameStartUI) is told alone, then pushed 3003.</summary>
        private void StartRoomGame(Player master)
        {
            Room r = master.Room;
            if (r == null)
            {
                var alone = new GameInfo { Players = { { master.Id, new Nice.Proto.GamePlayerInfo { PlayerInfo = master.Info() } } } };
                Push(master, ProtoMessageID.StartGameNotify, new StartGameNotify { GameInfo = alone });
                Push(master, ProtoMessageID.StartNotify, new EmptyNotify());
                return;
            }
            if (r.MasterId != master.Id)
            {
                return;
            }
            var seated = new List<Player>();
            for (int i = 0; i < r.Seats.Length; i++)
            {
                if (r.Seats[i] != null)
                {
                    if (!r.Ready[i])
                    {
                        return;
                    }
                    seated.Add(r.Seats[i]);
                }
            }
            if (seated.Count < 2)
            {
                return;
            }
            rooms.Remove(r.Pwd);
            foreach (var s in seated)
            {
                s.Room = null;
            }
            NewGame(seated);
        }

        /// <summary>Takes the player out of the queue; a matched player leaving counts as a reject.</summary>
        private void CancelMatch(Player p)
        {
            queue.Remove(p);
            if (p.Group != null)
            {
                ConfirmMatch(p, false);
            }
        }

        /// <summary>The first n queued players that accept n players (bit n-2 of their mask), trying n = 2, 3, 4.</summary>
        private void TryMatch()
        {
            for (int n = 2; n <= 4; n++)
            {
                var matched = queue.Where(q => (q.MatchMask & (1 << (n - 2))) != 0).Take(n).ToList();
                if (matched.Count < n)
                {
                    continue;
                }
                var g = new MatchGroup { Id = nextGroupId++, Players = matched };
                var notify = new MatchedNotify { MatcherGourpId = g.Id };
                foreach (var q in matched)
                {
                    queue.Remove(q);
                    q.Group = g;
                    notify.PlayerInfos.Add(q.Info());
                }
                Log("matched group " + g.Id + ": " + string.Join(",", matched.Select(q => q.Id)));
                foreach (var q in matched)
                {
                    Push(q, ProtoMessageID.MatchedNotify, notify);
                }
                return;
            }
        }

        /// <summary>
        /// Tells the group each answer (status 2 once all confirmed, which starts the game); a reject
        /// breaks the group and sends the others back to the queue.
        /// </summary>
        private void ConfirmMatch(Player p, bool ok)
        {
            MatchGroup g = p.Group;
            if (ok)
            {
                g.Confirmed.Add(p.Id);
            }
            bool all = ok && g.Confirmed.Count == g.Players.Count;
            var notify = new MatchedConfirmNotify { PlayerId = p.Id, Operate = ok ? 1 : 2, Status = all ? 2 : ok ? 1 : 0 };
            foreach (var q in g.Players)
            {
                Push(q, ProtoMessageID.MatchedConfirmNotify, notify);
            }
            if (!ok)
            {
                foreach (var q in g.Players)
                {
                    q.Group = null;
                    if (q != p)
                    {
                        queue.Add(q);
                    }
                }
                TryMatch();
            }
            else if (all)
            {
                foreach (var q in g.Players)
                {
                    q.Group = null;
                }
                NewGame(g.Players);
            }
        }

        private void NewGame(List<Player> members)
        {
            var game = new Game(this, nextGameId++, members);
            games.Add(game);
            var info = new GameInfo();
            foreach (var gp in game.Players)
            {
                info.Players[gp.PlayerInfo.PlayerId] = gp.Clone();
            }
            Log("game " + game.Id + " starts: " + string.Join(",", members.Select(m => m.Id)));
            foreach (var m in members)
            {
                Push(m, ProtoMessageID.StartGameNotify, new StartGameNotify { GameInfo = info });
            }
        }
    }
}
