/*
 * Runs the game's networked start-up against a GameServer.Server on port 8000. One test uses a
 * bare TcpListener on that port instead. The tests check guest ids, sign-in, syncing a name
 * changed offline, and losing and regaining the link. Each test boots through Game.Boot, drives
 * the UI with Game.Do commands and reads results from PlayerPrefs, the DataManager cache, Game.Log
 * and Game.Errors. The host variable points at loopback for the life of each instance, and Dispose
 * puts the earlier value back after stopping the server and quitting the game.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Managers;
using Nice.Proto;
using Player;
using StandIn;
using TMPro;
using UnityEngine;
using Util;
using static Game;
using Xunit;

/// <summary>
/// Sign-in and staying connected, against the game server stand-in started here on 127.0.0.1:8000
/// (SPLENDOR_SERVER_HOST points the game there).
/// </summary>
public class OnlineTests : IDisposable
{
    private const string Menu = "UIRoot/SplendorMainMenu(Clone)";
    /// <summary>
    /// Field initializers run before the constructor body, so this captures the value from before
    /// the constructor overwrites it.
    /// </summary>
    private readonly string host = Environment.GetEnvironmentVariable("SPLENDOR_SERVER_HOST");
    /// <summary>
    /// Null until StartServer runs; tests that never start a server leave it null, hence the
    /// null-conditional Stop in Dispose.
    /// </summary>
    private GameServer.Server server;

    public OnlineTests()
    {
        Environment.SetEnvironmentVariable("SPLENDOR_SERVER_HOST", "127.0.0.1");
    }

    public void Dispose()
    {
        server?.Stop();
        Quit();
        Environment.SetEnvironmentVariable("SPLENDOR_SERVER_HOST", host);
    }

    [Fact]
    public void GuestGetsAnIdThatIsGivenAgainOnTheNextStart()
    {
        StartServer();
        // The string Boot returns is the saved state; passing it back to Boot below stands for the
        // next launch of the same install.
        string data = Game.Boot(options: new StartOptions { Net = true });
        int id = PlayerPrefs.GetInt(DataManager.GUEST_PLAYER_ID);

        Assert.True(id > 0);
        Assert.Equal(id, DataManager.GetInst().FindCacheData(DataManager.CACHE_PLAYER_ID));
        Game.Boot(data: data, options: new StartOptions { Net = true });
        Assert.Equal(id, DataManager.GetInst().FindCacheData(DataManager.CACHE_PLAYER_ID));
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void TapTapSignInReachesTheMainMenuWithTheNameAndTheServersId()
    {
        StartServer();
        Game.Boot("LoginLoader", options: new StartOptions { Net = true, TapTap = true });
        // The login panel must not exist until the privacy panel has been confirmed.
        Assert.Null(Game.Find("UIRoot/LoginUI(Clone)"));
        Game.Do("click PrivacyPolicyPanel/content/txt 1");
        Assert.Contains("Application.OpenURL: https://docs.example/WebRes/splendor.txt", Game.Log);

        Game.Do("click PrivacyPolicyPanel/content/confirmBtn");
        Game.Do("click UIRoot/LoginUI(Clone)/loginBtn");

        Assert.Equal(1, PlayerPrefs.GetInt("privacyRead"));
        Assert.Equal("TapPlayer", Game.Find(Menu + "/playerInfo/nameTxt").GetComponent<TMP_Text>().text);
        int id = PlayerPrefs.GetInt(DataManager.GUEST_PLAYER_ID);
        Assert.True(id > 0);
        Assert.Equal(id, DataManager.GetInst().FindCacheData(DataManager.CACHE_PLAYER_ID));
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void RejectingThePrivacyPolicyQuits()
    {
        Game.Boot("LoginLoader", options: new StartOptions { TapTap = true });
        Game.Do("click PrivacyPolicyPanel/content/rejectBtn");

        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void NameChangedOfflineIsSentOnTheNextOnlineStartAndTheFlagCleared()
    {
        // No server is running yet, so the name change below happens offline and is only flagged
        // for sync.
        string data = Game.Boot(options: new StartOptions { Net = true });
        Game.Do("click UIRoot/StartGuidePopup(Clone)/skipBtn");
        Game.Do("click " + Menu + "/playerInfo/infoPopupBtn");
        Game.Do("type UIRoot/PlayerInfoPopup(Clone)/nameInput Ada");
        Game.Do("click UIRoot/PlayerInfoPopup(Clone)/saveBtn");
        Assert.Equal("1", PlayerPrefs.GetString(DataManager.LOCAL_NEED_SYNC_PLAYER_INFO));

        // Starting the server and booting again from the saved state is what must push the name
        // and clear the flag.
        StartServer();
        Game.Boot(data: data, options: new StartOptions { Net = true });

        Assert.Equal("0", PlayerPrefs.GetString(DataManager.LOCAL_NEED_SYNC_PLAYER_INFO));
        Assert.Equal("Ada", NameOnServer());
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void OfflineHidesTheOnlineButtonAndReconnectShowsItAndBindsThePlayerAgain()
    {
        StartServer();
        Game.Boot(options: new StartOptions { Net = true });
        Game.Do("click UIRoot/StartGuidePopup(Clone)/skipBtn");
        Assert.True(OnlineButtonShown());

        // Stopping the server drops the game's socket; WaitFor keeps advancing the game until the
        // menu logs that it went offline.
        server.Stop();
        WaitFor("[SplendorMainMenu] OnOffline()...");
        Assert.False(OnlineButtonShown());

        // A new server instance on the same port; the game must reconnect with no further input.
        StartServer();
        WaitFor("[SplendorMainMenu] OnReconnectToServer()...");
        Assert.True(OnlineButtonShown());
        // The new socket was bound to the player by ReconnectReq: the server answers its requests.
        Assert.False(string.IsNullOrEmpty(NameOnServer()));
    }

    [Fact]
    public void ShortFrameDropsTheLinkAndAFrameWithNoBodyIsAMessage()
    {
        // Quit first so no game from an earlier boot is running while NetUtil is driven directly
        // from this thread pair.
        Quit();
        GameConfig.SERVER_IP = "127.0.0.1";
        // A bare listener instead of GameServer.Server, so the test can write raw frames itself.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 8000);
        listener.Start();
        Thread reader = new Thread(() =>
        {
            NetUtil.InitNet();
            NetUtil.StartReceiveMsg();
        });
        try
        {
            reader.Start();
            using (TcpClient first = listener.AcceptTcpClient())
            {
                // A lone four-byte frame must make the reader drop this link and dial again, which
                // the second AcceptTcpClient receives and NetUtil.newReconnect records.
                first.GetStream().Write(new byte[] { 0, 0, 0, 4 });
                using TcpClient second = listener.AcceptTcpClient();
                Assert.True(Within(() => NetUtil.newReconnect));
                // The reader must queue this frame as one message with an empty body rather than
                // drop the link again.
                second.GetStream().Write(new byte[] { 0, 0, 0, 8, 0, 0, 0x0b, 0xb9, 0, 0, 0, 5 });
                ServerMessage message = null;
                Assert.True(Within(() => NetUtil.msgQueue.TryDequeue(out message)));
                Assert.Equal(ProtoMessageID.GuestLogin, message.MsgId);
                Assert.Equal(5, message.MsgSeq);
                Assert.Empty(message.MsgBody);
            }
        }
        finally
        {
            // Clearing gameOn and closing the client come before Join, which waits for the reader
            // thread to return.
            NetUtil.gameOn = false;
            NetUtil.client.Close();
            listener.Stop();
            reader.Join();
        }
    }

    private static bool OnlineButtonShown()
    {
        // Reads activeSelf, the button's own flag, not whether it is visible through its parents.
        return Game.Find(Menu).transform.Find("onlineBtn").gameObject.activeSelf;
    }

    private void StartServer()
    {
        server = new GameServer.Server();
        server.Start(8000);
    }

    /// <summary>The player's name as the server keeps it, read back from the room the player makes.</summary>
    private static string NameOnServer()
    {
        string name = null;
        NetManager.WriteProto(ProtoMessageID.RoomCreateReq, new CreateRoomReq { Pwd = "name" },
            msg => name = RoomInfoNotify.Parser.ParseFrom(msg.MsgBody).Info.PlayerInfos[0].PlayerInfo.PlayerName);
        // One wait step lets the game handle the reply; if the callback has not run by then, null
        // is returned.
        Game.Do("wait 0");
        return name;
    }

    /// <summary>Runs the game until the line is logged; the reader thread notices link changes in real time.</summary>
    private static void WaitFor(string line)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!Game.Log.Contains(line))
        {
            // Fails the test after 15 seconds of real time.
            Assert.True(clock.ElapsedMilliseconds < 15000, "not logged: " + line);
            // Sleeping in real time gives the reader thread a chance to see the link change; the
            // 0.1 wait then advances the game so its handlers can log.
            Thread.Sleep(20);
            Game.Do("wait 0.1");
        }
    }
}
