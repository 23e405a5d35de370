using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Managers;
using Nice.Proto;
using Player;
using Splendor;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using static Game;
using Xunit;

/// <summary>
/// Online games that go on without the player: turn skips, leaving, rejoining after a restart,
/// reconnecting mid-game and online replays, against the game server stand-in on 127.0.0.1:8000; the other
/// player is a plain frame-format client.
/// </summary>
public class OnlineResumeTests : IDisposable
{
    private const string G = "UIRoot/SplendorGameUI(Clone)/";
    private const string Menu = "UIRoot/SplendorMainMenu(Clone)";
    private const string Rejoin = "UIRoot/ReconnectPopup(Clone)";
    private readonly string host = Environment.GetEnvironmentVariable("SPLENDOR_SERVER_HOST");
    private GameServer.Server server;
    private Peer peer;

    public OnlineResumeTests()
    {
        Environment.SetEnvironmentVariable("SPLENDOR_SERVER_HOST", "127.0.0.1");
    }

    public void Dispose()
    {
        peer?.Client.Close();
        server?.Stop();
        Quit();
        Environment.SetEnvironmentVariable("SPLENDOR_SERVER_HOST", host);
    }

    private static SplendorGameUI Ui => Game.Ui<SplendorGameUI>();

    private static bool MyTurn => Ui != null && Ui.CurrentStatus is RoundStartOperateStatus;

    [Fact]
    public void ATurnLeftToRunOutIsSkippedAndItsHalfMadeMoveGivenBack()
    {
        StartGame(2000);
        Click(Ui.FoodElementStacks[1].Peek());
        Click(Ui.FoodElementStacks[2].Peek());
        Assert.Equal(3, Ui.FoodElementStacks[1].Elements.Count);

        Until(() => Ui.CurrentStatus is WaitOtherPlayerOperateStatus);
        Assert.Equal(4, Ui.FoodElementStacks[1].Elements.Count);
        Assert.Equal(4, Ui.FoodElementStacks[2].Elements.Count);
        Assert.Empty(Ui.GetOperateArea().GetComponentsInChildren<FoodElement>());
        Turn(peer.Id);
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void ATurnThatRunsOutBeforeTheGameShowsItIsSkippedToo()
    {
        StartGame(300, true);
        Play(new PlayerOperate { OperateType = 1, FoodElementIds = { 1, 2, 3 } }, Turn(peer.Id));
        Thread.Sleep(1000);
        Until(() => MyTurn);
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void LeavingTellsTheServerAndGoesBackToTheMenu()
    {
        StartGame();
        Game.Do("click " + G + "backBtn");
        Game.Do("click UIRoot/ExitGamePopup(Clone)/confirmBtn");

        Assert.NotNull(Game.Find(Menu));
        Assert.Null(Ui);
        // The server skips the player who left at once (the turn time is 30 s) and does not offer a rejoin.
        Turn(peer.Id);
        Game.Do("wait 1");
        Assert.Null(Game.Find(Rejoin));
    }

    [Fact]
    public void RejoiningAfterARestartRestoresTheGameAndPlayGoesOn()
    {
        string data = StartGame();
        Take(1, 2, 3);
        Play(new PlayerOperate { OperateType = 3, Lv = 1, Idx = 0 }, Turn(peer.Id));
        Until(() => MyTurn);
        Take(1, 2, 3);
        int step = Turn(peer.Id);
        Quit();

        Game.Boot(data: data, options: new StartOptions { Net = true });
        Game.Do("click " + Rejoin + "/confirmBtn");
        Game.Do("wait 1");
        Assert.Equal(new[] { 2, 2, 2, 0, 0, 0 }, Ui.ResItems.Values.Select(r => r.ElementNum));
        // The opponent's panel shows its restored hand card.
        Assert.True(Shown(G + "players/PlayerInfoItem(Clone)/store/card0"));
        // The restored game waits for the operating player, then takes this player's move with the new step.
        Assert.False(MyTurn);
        Play(new PlayerOperate { OperateType = 3, Lv = 1, Idx = 0 }, step);
        Until(() => MyTurn);
        Take(4, 5, 1);
        Turn(peer.Id);
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void DecliningTheRejoinGivesTheGameUp()
    {
        string data = StartGame();
        Quit();
        Game.Boot(data: data, options: new StartOptions { Net = true });
        Game.Do("click " + Rejoin + "/cancelBtn");

        Assert.Null(Game.Find(Rejoin));
        Turn(peer.Id);
        Quit();
        Game.Boot(data: data, options: new StartOptions { Net = true });
        Assert.Null(Game.Find(Rejoin));
    }

    [Fact]
    public void ARestoredHandCardIsBoughtWithTheRestoredElements()
    {
        string data = StartGame();
        Click(Ui.FoodAreaDictionary[1][0]);
        Game.Do("click " + G + "operateArea/Game/foodOperArea/storeBtn");
        Game.Do("click " + G + "operateArea/Game/confirmBtn");
        Play(new PlayerOperate { IsSkip = true }, Turn(peer.Id));
        Until(() => MyTurn);
        Dictionary<int, int> cost = Configs.FoodConfig.findById(Ui.GetStoreArea().GetCard(0).Food.CardId).requireFoodElements
            .Split(';').Select(c => c.Split(',')).ToDictionary(c => int.Parse(c[0]), c => int.Parse(c[1]));
        // Takes what the reserved card needs most until the honey covers the rest.
        while (cost.Sum(c => Math.Max(0, c.Value - Ui.ResItems[c.Key].ElementNum)) > Ui.ResItems[6].ElementNum)
        {
            Take(Enumerable.Range(1, 5).OrderByDescending(e => cost.GetValueOrDefault(e) - Ui.ResItems[e].ElementNum).Take(3).ToArray());
            Play(new PlayerOperate { IsSkip = true }, Turn(peer.Id));
            Until(() => MyTurn);
        }
        Quit();

        Game.Boot(data: data, options: new StartOptions { Net = true });
        Game.Do("click " + Rejoin + "/confirmBtn");
        Until(() => MyTurn);
        Click(Ui.GetStoreArea().GetCard(0));
        Assert.False(Game.Find(G + "operateArea/Game/foodOperArea/storeBtn").GetComponent<Button>().interactable);
        Game.Do("click " + G + "operateArea/Game/foodOperArea/buyBtn");
        Game.Do("click " + G + "operateArea/Game/confirmBtn");
        // The buy names the card's hand slot, so the server takes it.
        peer.Broadcast(20013, b => b.BuyFoodFromBoard.PlayerId == Me && b.BuyFoodFromBoard.FoodStatus == 3);
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void AReconnectReplaysTheMissedBroadcastsInOrderAndKeepsTheLastId()
    {
        StartGame(3000);
        Take(1, 2, 3);
        Drop();
        Play(new PlayerOperate { OperateType = 1, FoodElementIds = { 3, 4, 5 } }, Turn(peer.Id));
        // The game's own turn runs out while it is away; then the peer takes the same again.
        int step = Turn(peer.Id);
        Play(new PlayerOperate { OperateType = 1, FoodElementIds = { 3, 4, 5 } }, step);
        Turn(Me, step);

        Until(() => MyTurn);
        Assert.Contains("[SplendorGame] OnReconnectSucc()...", Game.Log);
        Assert.Null(Game.Find("UIRoot/ReconnectGamePopup(Clone)"));
        Assert.Equal("2", PeerHolds(5));
        Assert.Equal(2, Ui.FoodElementStacks[5].Elements.Count);
        // A second drop with nothing missed replays nothing: the last id was kept.
        Drop();
        Until(() => Game.Log.Count(l => l == "[SplendorGame] OnReconnectSucc()...") == 2);
        Game.Do("wait 1");
        Assert.Equal(2, Ui.FoodElementStacks[5].Elements.Count);
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void AFinishedOnlineGameIsListedAndPlaysBack()
    {
        StartGame();
        peer.AutoSkip = true;
        Take(1, 2, 3);
        Game.Do("click " + G + "backBtn");
        Game.Do("click UIRoot/ExitGamePopup(Clone)/confirmBtn");
        peer.Broadcast(20025);

        Game.Do("click " + Menu + "/replayBtn");
        string row = "UIRoot/ReplayPopup(Clone)/replayContent/ReplayItem(Clone)";
        Assert.Equal("Online", Game.Find(row + "/gameTypeTxt").GetComponent<TMPro.TMP_Text>().text);
        Game.Do("click " + row + "/replayBtn");
        Game.Do("wait 2");
        Game.Do("click " + G + "operateArea/Replay/nextBtn");
        Assert.Equal(new[] { 1, 1, 1, 0, 0, 0 }, Ui.ResItems.Values.Select(r => r.ElementNum));
        int steps = 1;
        for (; steps < 120 && Game.Find("UIRoot/EndPopup(Clone)") == null; steps++)
        {
            Game.Do("click " + G + "operateArea/Replay/nextBtn");
        }
        Assert.NotNull(Game.Find("UIRoot/EndPopup(Clone)"));
        Assert.Equal(server.Replays.Values.Single().Operates.Max(s => s.StepId), steps);
        Assert.Empty(Game.Errors);
    }

    private string PeerHolds(int element) => Ui.GetPlayerArea().GetPlayerInfoItem(peer.Id).GetElementResItem(element).GetElementNumTxt().text;

    private static int Me => (int)DataManager.GetInst().FindCacheData("playerId");

    /// <summary>The step of the player's next turn (20002) the peer hears of, after the given step.</summary>
    private int Turn(int playerId, int after = 0)
    {
        return peer.Broadcast(20002, b => b.PlayerStartOperate.PlayerId == playerId && b.PlayerStartOperate.StepId > after).PlayerStartOperate.StepId;
    }

    private void Play(PlayerOperate op, int step)
    {
        op.StepId = step;
        peer.Send(ProtoMessageID.PlayerOperateReq, op);
    }

    /// <summary>
    /// Starts the server and a game in room "13" made from the menu: the game makes it, the peer joins and the game
    /// starts it and runs until its first turn shows, or (peerFirst) the peer makes and starts it and the game
    /// runs until it is dealt. Returns the game's data folder.
    /// </summary>
    private string StartGame(int operateTime = 30000, bool peerFirst = false)
    {
        server = new GameServer.Server(operateTime);
        server.Start(8000);
        string data = Game.Boot(options: new StartOptions { Net = true });
        Game.Do("click UIRoot/StartGuidePopup(Clone)/skipBtn");
        peer = new Peer();
        if (peerFirst)
        {
            peer.Call(ProtoMessageID.RoomCreateReq, new CreateRoomReq { Pwd = "13" });
        }
        Game.Do("click " + Menu + "/onlineBtn");
        Game.Do("click UIRoot/OnlineGamePopup(Clone)/createRoomBtn");
        Game.Do("type UIRoot/PwdInputPopup(Clone)/pwdInput 13");
        Game.Do("click UIRoot/PwdInputPopup(Clone)/confirmBtn");
        if (peerFirst)
        {
            Game.Do("click UIRoot/OnlineGameUI(Clone)/readyBtn");
            peer.Wait(ProtoMessageID.RoomChangeInfoNotify, RoomChangeInfo.Parser, c => c.PlayerId == Me && c.Type == 3);
            peer.Send(ProtoMessageID.StartGameReq, new StartGameReq());
        }
        else
        {
            peer.Send(ProtoMessageID.RoomCreateReq, new CreateRoomReq { Pwd = "13" });
            peer.Send(ProtoMessageID.RoomReadyReq, new RoomReadyReq { Ready = true });
            Until(() => Game.Find("UIRoot/OnlineGameUI(Clone)/startBtn").GetComponent<Button>().interactable);
            Game.Do("click UIRoot/OnlineGameUI(Clone)/startBtn");
        }
        peer.Wait(ProtoMessageID.StartGameNotify, StartGameNotify.Parser);
        peer.Send(ProtoMessageID.GameStartReady, new EmptyReq());
        Until(() => peerFirst ? peer.Has(ProtoMessageID.GameLogicBroadcastInfo) : MyTurn);
        return data;
    }

    /// <summary>The link drops; the reader thread connects again at once, the game hears of it at its next frame.</summary>
    private static void Drop()
    {
        NetUtil.client.Close();
        Assert.True(Within(() => NetUtil.newReconnect));
    }

    private static void Take(params int[] elements)
    {
        foreach (int e in elements)
        {
            Click(Ui.FoodElementStacks[e].Peek());
        }
        Game.Do("click " + G + "operateArea/Game/confirmBtn");
    }
}
