using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Google.Protobuf;
using Managers;
using Nice.Proto;
using Player;
using Splendor;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Util;
using static Game;
using Xunit;

/// <summary>
/// Online play between the game and a second player that speaks NetUtil's frames to the game server
/// stand-in started here on 127.0.0.1:8000: rooms, matching and an online game.
/// </summary>
public class OnlineGameTests : IDisposable
{
    private const string Online = "UIRoot/OnlineGamePopup(Clone)/";
    private const string Room = "UIRoot/OnlineGameUI(Clone)/";
    private const string Match = "UIRoot/MatchPopup(Clone)/";
    private const string G = "UIRoot/SplendorGameUI(Clone)/";
    /// <summary>
    /// The value from before the test, put back in Dispose.
    /// </summary>
    private readonly string host = Environment.GetEnvironmentVariable("SPLENDOR_SERVER_HOST");
    private readonly GameServer.Server server = new GameServer.Server();
    /// <summary>
    /// Every peer made through NewPeer is kept here so Dispose can close its client.
    /// </summary>
    private readonly List<Peer> peers = new List<Peer>();
    /// <summary>
    /// The game's own player id, used to pick out notifications about this player from those a peer
    /// receives.
    /// </summary>
    private int me;

    public OnlineGameTests()
    {
        // The host variable is set and the server started before the boot.
        Environment.SetEnvironmentVariable("SPLENDOR_SERVER_HOST", "127.0.0.1");
        server.Start(8000);
        Game.Boot(options: new StartOptions { Net = true });
        Game.Do("click UIRoot/StartGuidePopup(Clone)/skipBtn");
        Game.Do("click UIRoot/SplendorMainMenu(Clone)/onlineBtn");
        // This is read from the DataManager cache only after booting and entering the online
        // popup.
        me = (int)DataManager.GetInst().FindCacheData(DataManager.CACHE_PLAYER_ID);
    }

    public void Dispose()
    {
        peers.ForEach(p => p.Client.Close());
        server.Stop();
        Quit();
        Environment.SetEnvironmentVariable("SPLENDOR_SERVER_HOST", host);
    }

    [Fact]
    public void StartIsEnabledOnlyWhenEverySeatIsReadyAndMoreThanOnePlayerSits()
    {
        // The game creates room "8" and so sits alone as its master, and Start is disabled with
        // one player.
        OpenRoom("8");
        Assert.False(Interactable(Room + "startBtn"));
        Peer first = NewPeer();
        Peer second = NewPeer();
        // Both peers join by sending a create request with the same password.
        first.Call(ProtoMessageID.RoomCreateReq, new CreateRoomReq { Pwd = "8" });
        second.Call(ProtoMessageID.RoomCreateReq, new CreateRoomReq { Pwd = "8" });
        // Only the first peer is ready. Seat 2 holds an unready player, so Start stays disabled.
        first.Send(ProtoMessageID.RoomReadyReq, new RoomReadyReq { Ready = true });
        Until(() => Shown(Room + "seats/seat1/infoArea/readyFrame") && Shown(Room + "seats/seat2/infoArea"), 10);
        Assert.False(Interactable(Room + "startBtn"));

        // The master kicks the unready player.
        Game.Do("click " + Room + "seats/seat2/infoArea/kickBtn");
        Until(() => Shown(Room + "seats/seat2/emptyArea"), 10);
        // After the kick, the master and one ready player remain, which enables Start.
        Assert.True(Interactable(Room + "startBtn"));

        first.Send(ProtoMessageID.RoomLeaveReq, new EmptyReq());
        Until(() => Shown(Room + "seats/seat1/emptyArea"), 10);
        // With the master alone again, Start is disabled.
        Assert.False(Interactable(Room + "startBtn"));
    }

    [Fact]
    public void KickedPlayerIsToldAndLeavesAndJoinsAgainUnready()
    {
        Peer master = ReadyInRoomOf("9");
        // Index 1 is the game's seat here. The room UI closes and the online popup's create button
        // is shown again.
        master.Send(ProtoMessageID.RoomKickReq, new RoomKickReq { Idx = 1 });
        Until(() => Game.Find(Room) == null, 10);
        Assert.True(Shown(Online + "createRoomBtn"));

        // The lobby comes back from the pool: one lobby, and the first tap readies again.
        OpenRoom("9");
        Assert.Single(Game.Find("UIRoot").GetComponentsInChildren<OnlineGameUI>());
        Game.Do("click " + Room + "readyBtn");
        // The single OnlineGameUI shows the reopened lobby did not add a second one. One click
        // sends Ready true, as seen in the master's Type 3 notification about this player.
        Assert.True(master.Wait(ProtoMessageID.RoomChangeInfoNotify, RoomChangeInfo.Parser, c => c.PlayerId == me && c.Type == 3).PlayerInfo.Ready);
    }

    [Fact]
    public void APlayerMadeMasterWhenTheMasterLeavesCanKickTheOthers()
    {
        Peer master = ReadyInRoomOf("11");
        // A third player fills seat 2. When the master leaves, the game gains the start button and
        // can kick seat 2 only.
        NewPeer().Call(ProtoMessageID.RoomCreateReq, new CreateRoomReq { Pwd = "11" });
        Until(() => Shown(Room + "seats/seat2/infoArea"), 10);
        master.Send(ProtoMessageID.RoomLeaveReq, new EmptyReq());
        Until(() => Shown(Room + "startBtn"), 10);
        Assert.True(Shown(Room + "seats/seat2/infoArea/kickBtn"));
        Assert.False(Shown(Room + "seats/seat1/infoArea/kickBtn"));
    }

    [Fact]
    public void MatchIsConfirmedIntoAGameAfterARejectClosedItForThatPlayer()
    {
        // Matching started again handles the match once.
        Game.Do("click " + Online + "matchBtn");
        // This pair of clicks restarts matching from the option area. The count text reads "2" for
        // the default choice.
        Game.Do("click " + Match + "matchingArea/optionBtn");
        Game.Do("click " + Match + "optionArea/matchBtn");
        Assert.Equal("2", Text(Match + "matchingArea/matchTxt"));
        Peer other = NewPeer();
        other.Call(ProtoMessageID.StartMatchReq, new StartMatchReq { PlayerNumMask = 1, Operate = 1 });
        other.Wait(ProtoMessageID.MatchedNotify, MatchedNotify.Parser);
        // Two player entries in the matched area mean the match reached the game.
        Until(() => Shown(Match + "matchedArea/players") && Game.Find(Match + "matchedArea/players").transform.childCount == 2, 10);
        Game.Do("wait 1");
        // The matched sound is logged exactly once, so the restarted matching handled the match a
        // single time.
        Assert.Single(Game.Log, line => line.EndsWith("uiaudios.ab/Matched"));

        Game.Do("click " + Match + "matchedArea/rejectBtn");
        Assert.Null(Game.Find(Match));
        // The reject reaches the other player as a confirm notify from this player with Operate 2.
        Assert.Equal(2, other.Wait(ProtoMessageID.MatchedConfirmNotify, MatchedConfirmNotify.Parser, n => n.PlayerId == me).Operate);

        // The other player went back to the queue: matching again finds them at once. When they decline, this
        // player's decline of the broken match takes it out of the queue too, so the next match is a fresh one.
        Game.Do("click " + Online + "matchBtn");
        int group = other.Wait(ProtoMessageID.MatchedNotify, MatchedNotify.Parser).MatcherGourpId;
        Until(() => Shown(Match + "matchedArea/players"), 10);
        other.Send(ProtoMessageID.MatchedConfirmReq, new MatchedConfirmReq { Operate = 2, MatcherGourpId = group });
        other.Wait(ProtoMessageID.MatchedConfirmNotify, MatchedConfirmNotify.Parser);
        Game.Do("click " + Match + "matchedArea/rejectBtn");
        Assert.Null(Game.Find(Match));
        // Each connection has its own thread on the server: the decline is given time to arrive first.
        Thread.Sleep(300);
        other.Call(ProtoMessageID.StartMatchReq, new StartMatchReq { PlayerNumMask = 1, Operate = 1 });
        Game.Do("click " + Online + "matchBtn");
        group = other.Wait(ProtoMessageID.MatchedNotify, MatchedNotify.Parser).MatcherGourpId;
        Until(() => Shown(Match + "matchedArea/players") && Game.Find(Match + "matchedArea/players").transform.childCount == 2, 10);
        Game.Do("click " + Match + "matchedArea/confirmBtn");
        // This player's confirm is seen by the other player with Status 1. Once both have
        // confirmed, the game starts.
        Assert.Equal(1, other.Wait(ProtoMessageID.MatchedConfirmNotify, MatchedConfirmNotify.Parser, n => n.PlayerId == me).Status);
        other.Send(ProtoMessageID.MatchedConfirmReq, new MatchedConfirmReq { Operate = 1, MatcherGourpId = group });
        other.Wait(ProtoMessageID.StartGameNotify, StartGameNotify.Parser);
        // The reopened popup confirmed once.
        other.Wait(ProtoMessageID.MatchedConfirmNotify, MatchedConfirmNotify.Parser, n => n.Status == 2);
        // Has being false after the Status 2 notify means no further confirm notify is waiting for
        // the other player.
        Assert.False(other.Has(ProtoMessageID.MatchedConfirmNotify));

        // The game UI opens and the match popup is gone.
        Until(() => Game.Ui<SplendorGameUI>() != null, 10);
        Assert.Null(Game.Find(Match));
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void MatchingNeedsAPlayerCount()
    {
        Game.Do("click " + Online + "matchBtn");
        Game.Do("click " + Match + "matchingArea/optionBtn");
        // Turning off "two", which was the default, leaves no count chosen. The match button is
        // disabled, and a click leaves the option area open.
        Game.Do("toggle " + Match + "optionArea/two");
        Assert.False(Interactable(Match + "optionArea/matchBtn"));
        Game.Do("click " + Match + "optionArea/matchBtn");
        Assert.True(Shown(Match + "optionArea"));

        Game.Do("toggle " + Match + "optionArea/four");
        Game.Do("click " + Match + "optionArea/matchBtn");
        // Choosing "four" allows matching and shows a count of 4.
        Assert.Equal("4", Text(Match + "matchingArea/matchTxt"));
    }

    [Fact]
    public void FirstMovesOfAnOnlineGameShowTheSameOnBothClients()
    {
        // The other player is master of room "10" and starts the game, so the game is dealt as the
        // second player.
        Peer other = ReadyInRoomOf("10");
        other.Send(ProtoMessageID.StartGameReq, new StartGameReq());
        Until(() => Game.Ui<SplendorGameUI>() != null, 10);
        other.Send(ProtoMessageID.GameStartReady, new EmptyReq());
        // The dealt GameInfo comes from the 20001 broadcast and is compared with what the game
        // shows.
        Nice.Proto.SplendorGameInfo dealt = other.Broadcast(20001).GameInfo.Info;
        SplendorGameUI ui = Game.Ui<SplendorGameUI>();
        Until(() => ui.FoodAreaDictionary.Count == 3, 10);
        for (int lv = 1; lv <= 3; lv++)
        {
            // For each of the three levels, the game shows the same card ids in the same order as
            // the deal.
            Assert.Equal(dealt.BoardFoodCards[lv].Infos.Select(c => c.CardId), ui.FoodAreaDictionary[lv].Select(c => c.Food.CardId));
        }

        // The room's master moves first: three elements.
        var take = new PlayerOperate { OperateType = 1, FoodElementIds = { 1, 2, 3 }, StepId = other.Broadcast(20002).PlayerStartOperate.StepId };
        other.Send(ProtoMessageID.PlayerOperateReq, take);
        // The 20006 broadcast is awaited before the UI is checked for the result of the take.
        other.Broadcast(20006);
        Until(() => ui.GetPlayerArea().GetPlayerInfoItem(other.Id).GetElementResItem(3).GetElementNumTxt().text == "1", 10);
        // One element 1 has left its stack, so the stack holds one fewer than were dealt.
        Assert.Equal(dealt.FoodElements[1] - 1, ui.FoodElementStacks[1].Elements.Count);

        // Then this player reserves the first level 1 card and gets a gold element.
        Assert.Equal(me, other.Broadcast(20002).PlayerStartOperate.PlayerId);
        Until(() => ui.CurrentStatus is RoundStartOperateStatus, 10);
        int reserved = ui.FoodAreaDictionary[1][0].Food.CardId;
        Click(ui.FoodAreaDictionary[1][0]);
        Game.Do("click " + G + "operateArea/Game/foodOperArea/storeBtn");
        Game.Do("click " + G + "operateArea/Game/confirmBtn");
        // The 20014 broadcast names the reserved card as BlindCardId. It also carries the card
        // that refills the slot, which the game must then show at level 1 index 0.
        StoreFoodFromBoardBroadcast store = other.Broadcast(20014).StoreFoodFromBoard;
        Assert.Equal(reserved, store.BlindCardId);
        Until(() => ui.ResItems[6].ElementNum == 1 && ui.FoodAreaDictionary[1][0].Food.CardId == store.FoodCardInfo.CardId, 10);
        // The reserve leaves exactly one card in the store area.
        Assert.Equal(1, ui.GetStoreArea().StoreCount());
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void MatchTestIsAnsweredByTheServerAndStartsItsGame()
    {
        Game.Boot("MatchTest", options: new StartOptions { Net = true });
        Until(() => Game.Ui<SplendorGameUI>() != null, 10);
    }

    private Peer NewPeer()
    {
        // Every peer goes through here so Dispose can close it.
        Peer peer = new Peer();
        peers.Add(peer);
        return peer;
    }

    /// <summary>A peer makes room pwd; this player joins it and is ready.</summary>
    private Peer ReadyInRoomOf(string pwd)
    {
        Peer master = NewPeer();
        master.Call(ProtoMessageID.RoomCreateReq, new CreateRoomReq { Pwd = pwd });
        OpenRoom(pwd);
        Game.Do("click " + Room + "readyBtn");
        // The helper returns only after the master has seen this player's ready notification, so
        // callers act on a player the server already counts as ready.
        master.Wait(ProtoMessageID.RoomChangeInfoNotify, RoomChangeInfo.Parser, c => c.PlayerId == me && c.Type == 3);
        return master;
    }

    private static void OpenRoom(string pwd)
    {
        // The create button with a password that already has a room joins that room. This is how
        // ReadyInRoomOf enters the room a peer made.
        Game.Do("click " + Online + "createRoomBtn");
        Game.Do("type UIRoot/PwdInputPopup(Clone)/pwdInput " + pwd);
        Game.Do("click UIRoot/PwdInputPopup(Clone)/confirmBtn");
    }
}
