/*
 * Tests the local rules engine directly. Start boots the game, records every broadcast whose id is
 * in Broadcasts through a probe listener, and deals a game with InitGame. Moves go in as
 * string-keyed maps through PlayerOperator, and the tests then read the game state and the last
 * recorded DTO of an id. Unless robotsPlay is set, robot turns are not played; SkipRobot passes
 * them so the player's turn comes back. Several tests edit the board, bank and player maps in
 * place before a move to set up an exact case.
 */
using System.Collections.Generic;
using System.Linq;
using Managers;
using Splendor;
using UnityEngine;
using Xunit;

/// <summary>LocalSplendorGameLogic as SplendorGame drives it, fed the operate maps the UI and robots send.</summary>
public class RulesTests
{
    private static readonly int[] Broadcasts = { 20001, 20002, 20006, 20013, 20014, 20016, 20018, 20022, 20023, 20024, 20025 };
    /// <summary>
    /// Every recorded broadcast in dispatch order; Last&lt;T&gt; casts the latest one with a given
    /// id.
    /// </summary>
    private readonly List<(int id, object dto)> sent = new List<(int, object)>();
    private LocalSplendorGameLogic logic;

    private SplendorGameInfo G => logic.Game;
    private GamePlayerInfo Me => G.Players[0];

    private void Start(int stageId = 2, bool robotsPlay = false)
    {
        Game.Boot();
        GameObject probe = new GameObject("probe");
        EventManager events = GameManager.GetEventManager();
        foreach (int id in Broadcasts)
        {
            // Each lambda captures its own id, since a foreach variable is new in each iteration.
            events.ListenPayloadEvent(probe, id, dto => sent.Add((id, dto)));
        }
        logic = new LocalSplendorGameLogic();
        if (robotsPlay)
        {
            // Routes robot operate events back into the same logic, so robot moves go through
            // PlayerOperator like the player's.
            events.ListenEvent(probe, SplendorGameEvent.RobOperate, p => logic.PlayerOperator(p));
        }
        GamePlayerInfo self = new GamePlayerInfo { PlayerInfo = new Splendor.PlayerInfo { PlayerName = "guest", Avatar = "Avatar_1" } };
        GameStartType start = new GameStartType { GameType = 1, StageId = stageId, GameRobotIds = new List<int> { 1, 2, 3 } };
        logic.InitGame(start, new SplendorGameInfo { StageId = stageId, GameType = 1 }, self);
        // Cleared so log checks see only what happens after dealing.
        Game.Log.Clear();
    }

    private void Move(params (string key, object value)[] map)
    {
        Dictionary<string, object> param = map.ToDictionary(kv => kv.key, kv => kv.value);
        // stepId is set to 0 on every move, overriding any value given in the map.
        param["stepId"] = 0;
        logic.PlayerOperator(param);
    }

    private void SkipRobot()
    {
        // Asserts robot -1 holds the turn before passing it.
        Assert.Equal(-1, Last<PlayerStartOperateDTO>(20002).playerId);
        Move(("isSkip", true));
    }

    private T Last<T>(int id)
    {
        return (T)sent.Last(s => s.id == id).dto;
    }

    private void Place(int lv, int idx, int cardId)
    {
        // Overwrites a board slot in place; no card leaves a deck, so stack counts are unchanged.
        G.BoardFoodCards[lv][idx] = new FoodCardInfo { CardId = cardId, Lv = lv, Idx = idx };
    }

    [Fact]
    public void AGameIsDealtFromTheStageConfig()
    {
        Start(stageId: 1);
        Assert.Equal(new[] { "guest", "Robot Bun", "Robot Dumpling", "Robot Noodle" }, G.Players.Values.Select(p => p.PlayerInfo.PlayerName));
        // The player is key 0 and robots take negative keys.
        Assert.Equal(new[] { 0, -1, -2, -3 }, G.Players.Keys);
        Assert.Equal(new[] { 7, 7, 7, 7, 7, 5 }, G.FoodElements.Values);
        Assert.All(G.BoardFoodCards.Values, row => Assert.Equal(4, row.Count));
        Assert.Equal(new[] { 36, 26, 16 }, G.FoodCardsStack.Values.Select(s => s.Count));
        Assert.All(G.FoodCardsStack[3], c => Assert.Equal(3, c.GetConfig().lv));
        Assert.Equal(5, G.NobleInfos.Values.Select(n => n.Id).Distinct().Count());
        // Dealing sends exactly these two broadcasts, and the player moves first.
        Assert.Equal(new[] { 20001, 20002 }, sent.Select(s => s.id));
        Assert.Equal(0, Last<PlayerStartOperateDTO>(20002).playerId);
    }

    [Fact]
    public void TakingElementsMovesThemFromTheBankAndPassesTheTurn()
    {
        Start();
        Move(("operateType", 1), ("foodElementIds", new List<int> { 1, 2, 3 }));
        Assert.Equal(new[] { 1, 1, 1, 0, 0, 0 }, Me.FoodElements.Values);
        // Stage 2's bank starts at four of each element and five of key 6, so taking 1, 2 and 3
        // leaves 3,3,3,4,4,5.
        Assert.Equal(new[] { 3, 3, 3, 4, 4, 5 }, G.FoodElements.Values);
        Assert.Equal(new[] { 1, 2, 3 }, Last<PlayerPickEleDTO>(20006).foodElementIds);
        Assert.Equal(-1, Last<PlayerStartOperateDTO>(20002).playerId);
    }

    [Fact]
    public void BuyingIsDiscountedByBoughtCardsAndGoldCoversTheRest()
    {
        Start();
        Place(2, 1, 41); // score 1, element 1, costs 2,2;3,2;4,3
        FoodCardInfo next = G.FoodCardsStack[2][0];
        Me.BuyFoodCards[2] = 1;
        Me.FoodElements = new Dictionary<int, int> { { 2, 1 }, { 3, 2 }, { 4, 1 }, { 6, 2 } };
        // Card 41 costs 2:2, 3:2 and 4:3, and one bought card of element 2 lowers the first cost
        // to 2:1. The player pays 2:1, 3:2 and 4:1, and two of key 6 cover the missing 4:2. Every
        // held count drops to zero, and the bank goes from 4,4,4,4,4,5 to 4,5,6,5,4,7.
        Move(("operateType", 2), ("lv", 2), ("idx", 1), ("foodStatus", 0));
        Assert.Equal(new[] { 0, 0, 0, 0 }, Me.FoodElements.Values);
        Assert.Equal(new[] { 4, 5, 6, 5, 4, 7 }, G.FoodElements.Values);
        Assert.Equal((1, 1), (Me.BuyFoodCards[1], Me.Score));
        Assert.Equal(new Dictionary<int, int> { { 2, 1 }, { 3, 2 }, { 4, 1 }, { 6, 2 } }, Last<BuyFoodFromBoardDTO>(20013).returnEle);
        // The emptied slot is refilled with the card that was on top of level 2's stack.
        Assert.Same(next, G.BoardFoodCards[2][1]);
    }

    [Fact]
    public void ReservingGivesGoldWhileTheBankHasItAndFillsThreeHandSlots()
    {
        Start();
        G.FoodElements[6] = 1;
        int boardCard = G.BoardFoodCards[1][0].CardId;
        FoodCardInfo next = G.FoodCardsStack[1][0];
        Move(("operateType", 3), ("lv", 1), ("idx", 0));
        Assert.Equal((boardCard, (int)FoodStatus.InHand), (Me.StoreCards[0].CardId, Me.StoreCards[0].Status));
        Assert.Same(next, G.BoardFoodCards[1][0]);
        // With one of key 6 in the bank, the first reservation takes it and leaves the bank with
        // none.
        Assert.Equal((1, 0), (Me.FoodElements[6], G.FoodElements[6]));
        SkipRobot();
        int deckTop = G.FoodCardsStack[2][0].CardId;
        // idx -1 reserves the top of level 2's deck unseen; key 6 stays at 1 because the bank has
        // none left.
        Move(("operateType", 3), ("lv", 2), ("idx", -1));
        Assert.Equal((deckTop, 1), (Me.StoreCards[1].CardId, Me.FoodElements[6]));
        SkipRobot();
        Move(("operateType", 3), ("lv", 3), ("idx", 2));
        Assert.Equal(new[] { 0, 1, 2 }, Me.StoreCards.Keys);
        SkipRobot();
        // Card 1 costs four in all, and four of key 6 are given to pay for it.
        Me.StoreCards[1].CardId = 1; // costs 2,1;3,1;4,1;5,1
        Me.FoodElements[6] = 4;
        // For a card in hand, idx names the hand slot key, here 1.
        Move(("operateType", 2), ("lv", 2), ("idx", 1), ("foodStatus", (int)FoodStatus.InHand));
        // Buying from hand frees key 1; the next reservation fills that key again.
        Assert.Equal(new[] { 0, 2 }, Me.StoreCards.Keys);
        Assert.Equal(1, Me.BuyFoodCards[1]);
        SkipRobot();
        Move(("operateType", 3), ("lv", 1), ("idx", 3));
        Assert.Equal(new[] { 0, 1, 2 }, Me.StoreCards.Keys.OrderBy(k => k));
    }

    [Fact]
    public void ABlindReserveFromAnEmptyDeckTakesNothing()
    {
        Start();
        G.FoodCardsStack[3].Clear();
        // A blind reserve on an empty level-3 deck takes no card and sends no 20014, yet the turn
        // still passes.
        Move(("operateType", 3), ("lv", 3), ("idx", -1));
        Assert.Empty(Me.StoreCards);
        Assert.DoesNotContain(sent, s => s.id == 20014);
        Assert.Equal(-1, Last<PlayerStartOperateDTO>(20002).playerId);
    }

    [Fact]
    public void MoreThanTenElementsAreReturnedOneAtATime()
    {
        Start();
        Me.FoodElements[1] = 2;
        Me.FoodElements[4] = 4;
        Me.FoodElements[5] = 3;
        // Holding 2+4+3 plus three taken makes 12, two over ten, so two returns are asked for.
        Move(("operateType", 1), ("foodElementIds", new List<int> { 1, 2, 3 }));
        Assert.Equal(0, Last<ReturnElementNotifyDTO>(20016).playerId);
        Move(("foodElementId", 4));
        // After one return of element 4, a second notice asks for the next one, and the DTO shows
        // element 4 at 3.
        Assert.Equal((2, 3), (sent.Count(s => s.id == 20016), Last<ReturnElementDTO>(20018).eleNums[4]));
        Move(("foodElementId", 4));
        // At 10 no further notice is sent; the bank's element 4 went from 4 to 6 and the turn
        // passes.
        Assert.Equal((10, 6), (Me.AllElementNum(), G.FoodElements[4]));
        Assert.Equal(2, sent.Count(s => s.id == 20016));
        Assert.Equal(-1, Last<PlayerStartOperateDTO>(20002).playerId);
    }

    [Fact]
    public void ANobleAddsItsScoreAndReachingTheLimitEndsTheGameAfterTheRound()
    {
        Start();
        G.NobleInfos = new Dictionary<int, NobleInfo> { { 0, new NobleInfo { Id = 6, Idx = 0 } }, { 1, new NobleInfo { Id = 1, Idx = 1 } } };
        Me.BuyFoodCards[1] = 3;
        Me.BuyFoodCards[2] = 4; // noble 6 wants 1:4;2:4
        Me.Score = 11;
        Place(1, 0, 36); // score 1, element 1, costs 5,4
        // Card 36 adds one bought card of element 1, making 1:4 and meeting noble 6's 1:4;2:4.
        Me.FoodElements[5] = 4;
        Move(("operateType", 2), ("lv", 1), ("idx", 0), ("foodStatus", 0));
        // Only noble index 0 qualifies, and the 20024 broadcast waits until a noble is picked.
        Assert.Equal(new[] { 0 }, Last<StartPickNobleDTO>(20022).nobles);
        Assert.DoesNotContain(sent, s => s.id == 20024);
        Move(("nobleIdx", 0));
        // 11, plus 1 for the card, plus 3 for noble 6, makes 15.
        Assert.Equal((15, 15), (Me.Score, Last<PickNobleDTO>(20023).score));
        Assert.Equal(new[] { 1 }, G.NobleInfos.Keys);
        Assert.Contains(sent, s => s.id == 20024);
        // The game ends only after robot -1 finishes the round.
        SkipRobot();
        GameEndDTO end = Last<GameEndDTO>(20025);
        Assert.Equal(0, end.winPlayerId);
        // Stage 2 deals two players, so the scores are the player's 15 and the robot's 0.
        Assert.Equal(new[] { 15, 0 }, end.gamePlayerInfos.Select(p => p.Score));
    }

    [Fact]
    public void ARobotPlaysItsTurnEvenWhenEveryBoardCardCostsTheSame()
    {
        Start(robotsPlay: true);
        foreach (int lv in new[] { 1, 2, 3 })
        {
            for (int i = 0; i < 4; i++)
            {
                // Every level's row gets cards 1 to 4.
                Place(lv, i, 1 + i); // level-1 cards costing four each
            }
        }
        // Turns on robot -1's logging, whose output is scanned below for NaN or infinity.
        GameObject.Find("Robot_-1").GetComponent<GameRobot>().ShowLog = true;
        Move(("isSkip", true));
        Game.Do("wait 1");
        Assert.Empty(Game.Errors);
        Assert.DoesNotContain(Game.Log, l => l.Contains("NaN") || l.Contains("∞"));
        Assert.True(G.Players[-1].AllElementNum() > 0);
        // Round 2 with the player to move shows the robot's turn ended.
        Assert.Equal((0, 2), (Last<PlayerStartOperateDTO>(20002).playerId, G.Round));
    }

    [Fact]
    public void ARobotWithNoMovePassesItsTurn()
    {
        Start(robotsPlay: true);
        for (int i = 0; i < 3; i++)
        {
            // Three hand cards fill the robot's hand slots.
            G.Players[-1].StoreCards[i] = new FoodCardInfo { CardId = 41, Lv = 2, Idx = i, Status = (int)FoodStatus.InHand };
        }
        // The bank is left with only two each of elements 1 and 2 and five of key 6.
        G.FoodElements = new Dictionary<int, int> { { 1, 2 }, { 2, 2 }, { 3, 0 }, { 4, 0 }, { 5, 0 }, { 6, 5 } };
        Move(("isSkip", true));
        Game.Do("wait 1");
        Assert.Empty(Game.Errors);
        // Even with no move, the robot ends its turn and round 2 starts with the player.
        Assert.Equal((0, 2), (Last<PlayerStartOperateDTO>(20002).playerId, G.Round));
    }
}
