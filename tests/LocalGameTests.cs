/*
 * OpenRoom seeds the random generator with 1, boots, skips the guide popup and opens the solo
 * room, and StartGame then presses start and waits for the board. The helpers read the live
 * SplendorGameUI on every use. Take clicks the top element of each given stack in turn, Stack
 * counts a stack, Card picks a board card by level and index, and InOperateArea counts components
 * under the operate area. Several tests write straight into Me's FoodElements and BuyFoodCards
 * before clicking, so the UI's buy and store checks work from those values. Element id 6 behaves
 * as gold throughout: picks refuse it and reserving grants it.
 */
using System.Collections.Generic;
using System.Linq;
using Managers;
using Splendor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Game;
using Xunit;

/// <summary>A local game against a robot, played through the Player's typed commands from the main menu and back.</summary>
public class LocalGameTests
{
    private const string Menu = "UIRoot/SplendorMainMenu(Clone)/";
    private const string Room = "UIRoot/RoomGameUI(Clone)/";
    private const string G = "UIRoot/SplendorGameUI(Clone)/";
    private const string Oper = G + "operateArea/Game/";
    private const string End = "UIRoot/EndPopup(Clone)";

    /// <summary>
    /// Looked up anew on each access, so after a game is left and another started it returns the
    /// current screen.
    /// </summary>
    private static SplendorGameUI Ui => Game.Ui<SplendorGameUI>();
    private static GamePlayerInfo Me => Ui.PlayerInfo;

    private static void Take(params int[] elementIds)
    {
        foreach (int id in elementIds)
        {
            // Indexing throws for an id that has no stack. Each click moves that stack's top
            // element into the pending pick when the rules allow it.
            Click(Ui.FoodElementStacks[id].Peek());
        }
    }

    private static int Stack(int id)
    {
        return Ui.FoodElementStacks[id].Elements.Count;
    }

    private static int InOperateArea<T>() where T : Component
    {
        return Game.Find(G + "operateArea").GetComponentsInChildren<T>().Length;
    }

    private static FoodCard Card(int lv, int idx)
    {
        // The dictionary is keyed by board level 1 to 3 and each row is indexed from 0.
        return Ui.FoodAreaDictionary[lv][idx];
    }

    /// <summary>Boots with a fixed seed past the guide offer and opens the solo room, which seats one robot.</summary>
    private static void OpenRoom()
    {
        // The seed is set before booting so that the deal and the robot's moves repeat.
        Random.InitState(1);
        Game.Boot();
        Game.Do("click UIRoot/StartGuidePopup(Clone)/skipBtn");
        Game.Do("click " + Menu + "soloBtn");
    }

    private static void StartGame()
    {
        OpenRoom();
        Game.Do("click " + Room + "startBtn");
        Game.Do("wait 2");
    }

    [Fact]
    public void ALocalGameAgainstARobotIsPlayedToItsEndPopupAndTheWinnersExpAndLevelUpReachTheMenu()
    {
        OpenRoom();
        Splendor.PlayerInfo player = (Splendor.PlayerInfo)DataManager.GetInst().FindCacheData("playerInfo");
        // Level 1 shows a cap of 30 (the "0/30" of the exit test), so 25 exp means this win must
        // lift the guest to level 2, where the menu later shows 5/50.
        player.Exp = 25;
        DataManager.GetInst().Save("0", player.BuildProto());
        // Kicks the seated robot so its seat shows the add button, then adds one back and keeps
        // its name to check the game screen against.
        Game.Do("click " + Room + "seats/seat1/infoArea/kickBtn");
        Assert.True(Shown(Room + "seats/seat1/emptyArea/addBtn"));
        Game.Do("click " + Room + "seats/seat1/emptyArea/addBtn");
        string robot = Text(Room + "seats/seat1/infoArea/nameTxt");
        Game.Do("click " + Room + "startBtn");
        Game.Do("wait 2");
        Assert.Equal(robot, Text(G + "players/PlayerInfoItem(Clone)/nameTxt"));
        Assert.Equal("Your turn", Text(G + "operatingTxt"));
        // Nobles are counted before play, so a smaller count afterwards shows that PlayStep
        // claimed at least one.
        int nobles = Ui.GetNobleArea().transform.childCount;

        // Plays at most 200 steps and stops as soon as the end popup appears. The assertion after
        // the loop catches a game that never ends.
        for (int step = 0; step < 200 && Game.Find(End) == null; step++)
        {
            PlayStep();
        }
        Assert.NotNull(Game.Find(End));
        Assert.True(Ui.GetNobleArea().transform.childCount < nobles);
        // The guest's row comes first and the robot's second, and the first row's score must reach
        // at least 15.
        Assert.Equal(new[] { "guest", robot }, Game.Find(End + "/content").GetComponentsInChildren<GameEndPlayerItem>()
            .Select(row => row.transform.Find("playerName").GetComponent<TMP_Text>().text));
        Assert.True(int.Parse(Text(End + "/content/GameEndPlayerItem(Clone)/score")) >= 15);

        Game.Do("click " + End + "/closeBtn");
        Game.Do("wait 3");
        Assert.Equal(("2", "5/50"), (Text(Menu + "playerInfo/lvTxt"), Text(Menu + "playerInfo/expTxt")));

        // A second win in the same session counts up from the first one's exp; its nobles, taken from the pool,
        // show only their own requirements: one row per requirement icon.
        Game.Do("click " + Menu + "soloBtn");
        Game.Do("click " + Room + "startBtn");
        Game.Do("wait 2");
        Assert.All(Ui.GetNobleArea().GetComponentsInChildren<NobleItem>(), noble => Assert.Equal(
            Enumerable.Range(0, 3).Count(i => noble.transform.Find("req" + i).gameObject.activeSelf),
            noble.transform.Find("content").childCount));
        for (int step = 0; step < 200 && Game.Find(End) == null; step++)
        {
            PlayStep();
        }
        Game.Do("click " + End + "/closeBtn");
        Game.Do("wait 3");
        player = (Splendor.PlayerInfo)DataManager.GetInst().FindCacheData("playerInfo");
        // Exp is read again from the cache after closing. Anything above the 5 left by the first
        // win shows that the second win added onto it.
        Assert.True(player.Exp > 5);
        Assert.Equal(player.Exp + "/50", Text(Menu + "playerInfo/expTxt"));
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void TheExitPopupLeavesAGameEarlyAndTheNextGameStartsOnAFreshBoard()
    {
        StartGame();
        // One element is taken, then the exit popup is cancelled, which must leave that pick in
        // the operate area. Confirming then leaves the game with no exp gained ("0/30").
        Take(1);
        Game.Do("click " + G + "backBtn");
        Game.Do("click UIRoot/ExitGamePopup(Clone)/cancelBtn");
        Assert.Equal(1, InOperateArea<FoodElement>());
        Game.Do("click " + G + "backBtn");
        Game.Do("click UIRoot/ExitGamePopup(Clone)/confirmBtn");
        Assert.Equal("0/30", Text(Menu + "playerInfo/expTxt"));

        Game.Do("click " + Menu + "soloBtn");
        Game.Do("click " + Room + "startBtn");
        Game.Do("wait 2");
        // The new game deals four cards to each of the three levels, starts with an empty operate
        // area and refills stack 1 to 4. The element taken before leaving is not carried over.
        Assert.Equal(new[] { 4, 4, 4 }, new[] { 1, 2, 3 }.Select(lv => Game.Find(G + "board/lv" + lv).transform.childCount));
        Assert.Equal((0, 4), (InOperateArea<FoodElement>(), Stack(1)));
        Assert.True(Shown(G + "players"));
        Take(1);
        Assert.IsType<SelectOneElementStatus>(Ui.CurrentStatus);
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void ElementPicksAreThreeKindsOrTwoOfOneAndNeverGold()
    {
        StartGame();
        // Two of one kind is a complete pick, so confirm shows, and a third element of another
        // kind is then refused.
        Take(1, 1);
        Assert.True(Shown(Oper + "confirmBtn"));
        Take(2);
        Assert.Equal(2, InOperateArea<FoodElement>());
        Game.Do("click " + Oper + "cancelBtn");

        // After ids 1 and 2, a second 1 and any gold are refused, and confirm stays hidden. Adding
        // 3 makes three kinds, and after that 4 is refused.
        Take(1, 2, 1, 6);
        Assert.Equal(2, InOperateArea<FoodElement>());
        Assert.False(Shown(Oper + "confirmBtn"));
        Take(3, 4);
        Assert.Equal(3, InOperateArea<FoodElement>());
        Game.Do("click " + Oper + "confirmBtn");
        // ResItem_1 to ResItem_6 show 1 each for ids 1 to 3 and 0 for 4, 5 and gold.
        Assert.Equal(new[] { "1", "1", "1", "0", "0", "0" }, Enumerable.Range(1, 6).Select(i => Text(G + "me/res/ResItem_" + i + "/elementNumTxt")));
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void CancelPutsTheTakenElementsAndTheChosenCardBack()
    {
        StartGame();
        Take(1, 2);
        Game.Do("click " + Oper + "cancelBtn");
        Assert.Equal(0, InOperateArea<FoodElement>());
        // Both stacks are back at their starting 4.
        Assert.Equal(new[] { 4, 4 }, new[] { Stack(1), Stack(2) });

        FoodCard card = Card(1, 0);
        Click(card);
        Game.Do("click " + Oper + "foodOperArea/storeBtn");
        // Reserving a board card moves it into the operate area and takes one gold, so the gold
        // stack goes from 5 to 4, then back to 5 on cancel.
        Assert.Equal((1, 4), (InOperateArea<FoodCard>(), Stack(6)));
        Game.Do("click " + Oper + "cancelBtn");
        // The card returns to its own board slot, level 1 and index 0.
        Assert.Equal("Slot_1_0", card.transform.parent.name);
        Assert.Equal((0, 0, 5), (InOperateArea<FoodCard>(), InOperateArea<FoodElement>(), Stack(6)));

        // Clicking a deck reserves a face-down BlindStoreCard, and cancelling returns its gold as
        // well.
        Game.Do("click " + G + "decks/deck2");
        Assert.Equal(1, InOperateArea<BlindStoreCard>());
        Game.Do("click " + Oper + "cancelBtn");
        Assert.Equal((0, 5), (InOperateArea<BlindStoreCard>(), Stack(6)));
        Assert.IsType<RoundStartOperateStatus>(Ui.CurrentStatus);
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void ACardCanBeBoughtWhenTokensBoughtCardsAndGoldCoverItsCost()
    {
        StartGame();
        FoodCard card = Card(1, 0);
        Dictionary<int, int> cost = card.Food.RequireElements();
        int first = cost.Keys.First();
        int bonus = card.Food.GetConfig().foodElement;
        foreach (var kv in cost)
        {
            // Every cost is met except one short on the first element. For cost {1: 2, 3: 1} that
            // gives 1 of id 1 and 1 of id 3, so buying is off while storing stays on.
            Me.FoodElements[kv.Key] = kv.Value - (kv.Key == first ? 1 : 0);
        }
        Click(card);
        Assert.False(Interactable(Oper + "foodOperArea/buyBtn"));
        Assert.True(Interactable(Oper + "foodOperArea/storeBtn"));
        Game.Do("click " + Oper + "cancelBtn");
        // One bought card of the first kind covers the missing element, so buying is allowed.
        Me.BuyFoodCards[first] = 1;
        Click(card);
        Assert.True(Interactable(Oper + "foodOperArea/buyBtn"));
        Game.Do("click " + Oper + "cancelBtn");
        Me.BuyFoodCards[first] = 0;
        // Without that card, one gold covers the gap instead.
        Me.FoodElements[6] = 1;
        Click(card);
        Assert.True(Interactable(Oper + "foodOperArea/buyBtn"));

        Game.Do("click " + Oper + "foodOperArea/buyBtn");
        Game.Do("click " + Oper + "confirmBtn");
        // Paying used the held elements of the first kind and the gold, and the card's bonus kind
        // now counts one bought card.
        Assert.Equal((0, 0, 1), (Me.FoodElementNum(first), Me.FoodElementNum(6), Me.FoodNum(bonus)));
        Assert.Equal("1", Text(G + "me/res/ResItem_" + bonus + "/foodNumTxt"));
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void AReservedCardDealtFromThePoolIsPickedOncePerClick()
    {
        StartGame();
        foreach (var kv in Card(1, 0).Food.RequireElements())
        {
            Me.FoodElements[kv.Key] = kv.Value;
        }
        // Buying card (1, 0) refills that slot from the pool, and the refilled card is then
        // reserved.
        Click(Card(1, 0));
        Game.Do("click " + Oper + "foodOperArea/buyBtn");
        Game.Do("click " + Oper + "confirmBtn");
        Click(Card(1, 0));
        Game.Do("click " + Oper + "foodOperArea/storeBtn");
        Game.Do("click " + Oper + "confirmBtn");
        int picks = 0;
        // The probe object owns a listener that counts CliClickFoodCard events, so one click on
        // the held card must raise exactly one event.
        EventManager.GetInst().ListenEvent(new GameObject("probe"), SplendorGameEvent.CliClickFoodCard, p => picks++);
        Click(Ui.GetStoreArea().GetCard(0));
        Assert.Equal(1, picks);
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void ReservingGivesGoldAndStopsAtThreeCardsInHand()
    {
        StartGame();
        // Two face-up level-1 cards and one face-down card from deck 3 are reserved, each
        // confirmed as its own turn. Each reservation adds one gold, 3 in all.
        for (int i = 0; i < 3; i++)
        {
            if (i < 2)
            {
                Click(Card(1, i));
                Game.Do("click " + Oper + "foodOperArea/storeBtn");
            }
            else
            {
                Game.Do("click " + G + "decks/deck3");
            }
            Game.Do("click " + Oper + "confirmBtn");
        }
        Assert.Equal(3, Ui.GetStoreArea().StoreCount());
        Assert.Equal("3", Text(G + "me/res/ResItem_6/elementNumTxt"));

        Click(Card(2, 0));
        // With three cards held, storing a board card is disabled and a deck click adds no blind
        // card.
        Assert.False(Interactable(Oper + "foodOperArea/storeBtn"));
        Game.Do("click " + Oper + "cancelBtn");
        Game.Do("click " + G + "decks/deck1");
        Assert.Equal(0, InOperateArea<BlindStoreCard>());

        FoodCard held = Ui.GetStoreArea().GetCard(0);
        foreach (var kv in held.Food.RequireElements())
        {
            Me.FoodElements[kv.Key] = kv.Value;
        }
        // Buying a held card frees its place, so two held cards remain.
        Click(held);
        Game.Do("click " + Oper + "foodOperArea/buyBtn");
        Game.Do("click " + Oper + "confirmBtn");
        Assert.Equal(2, Ui.GetStoreArea().StoreCount());
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void HoldingMoreThanTenElementsMeansGivingSomeBackBeforeTheTurnPasses()
    {
        StartGame();
        // Three each of ids 1 to 3 make 9, and taking three more makes 12, above the limit of 10,
        // so the player must give some back.
        foreach (int id in new[] { 1, 2, 3 })
        {
            Me.FoodElements[id] = 3;
        }
        Take(1, 2, 3);
        Game.Do("click " + Oper + "confirmBtn");
        Assert.Equal("12", Text(G + "me/elementNum/currentCardNumTxt"));
        Assert.IsType<ReturnElementOperateStatus>(Ui.CurrentStatus);
        // The give-back button is hidden for id 4 because none of it is held.
        Assert.False(Shown(G + "me/res/ResItem_4/subBtn"));
        Game.Do("click " + G + "me/res/ResItem_1/subBtn");
        Assert.Equal("3", Text(G + "me/res/ResItem_1/elementNumTxt"));
        Assert.IsType<ReturnElementOperateStatus>(Ui.CurrentStatus);
        // The second return brings the total to 10, and the status leaves the give-back state.
        Game.Do("click " + G + "me/res/ResItem_1/subBtn");
        Assert.Equal("10", Text(G + "me/elementNum/currentCardNumTxt"));
        Assert.IsType<RoundStartOperateStatus>(Ui.CurrentStatus);
        Assert.Empty(Game.Errors);
    }
}
