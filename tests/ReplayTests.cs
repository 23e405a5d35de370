/*
 * Plays a solo game to its end, then checks that it appears in the replay list and that stepping
 * the replay reproduces the final board. The remaining tests cover how the list orders and labels
 * saved replays. Board() renders the visible state as one string, so the end of the game and the
 * end of the replay can be compared directly. The last two tests write GameReplayInfo records and
 * a LocalReplay index straight through DataManager before opening the popup.
 */
using System.Collections.Generic;
using System.Linq;
using Managers;
using Nice.Proto;
using Splendor;
using TMPro;
using UnityEngine;
using static Game;
using Xunit;

/// <summary>A finished local game is saved, listed in the replay popup and played back move by move.</summary>
public class ReplayTests
{
    private const string Menu = "UIRoot/SplendorMainMenu(Clone)/";
    private const string G = "UIRoot/SplendorGameUI(Clone)/";
    private const string Oper = G + "operateArea/Game/";
    private const string Rows = "UIRoot/ReplayPopup(Clone)/replayContent";
    private const string End = "UIRoot/EndPopup(Clone)";

    private static SplendorGameUI Ui => Game.Ui<SplendorGameUI>();

    /// <summary>What the board shows: texts of the cards, the player and the others, the stacks' sizes and the cards' ids.</summary>
    private static string Board()
    {
        string[] parts = { "board", "me", "players", "nobles" };
        // Texts are taken from inactive children too, and stack sizes and card ids follow, with 0
        // for an empty board slot, so a change in any of them changes the string.
        return string.Join("|", parts.Select(p => string.Join(",", Ui.transform.Find(p).GetComponentsInChildren<TMP_Text>(true)
            .Select(t => t.name + "=" + t.text))))
            + string.Join(",", Ui.FoodElementStacks.Values.Select(s => s.Elements.Count))
            + string.Join(",", Ui.FoodAreaDictionary.Values.SelectMany(row => row).Select(c => c == null ? 0 : c.Food.CardId));
    }

    private static string[] RowTexts(string name)
    {
        return Game.Find(Rows).GetComponentsInChildren<ReplayItem>().Select(r => r.transform.Find(name).GetComponent<TMP_Text>().text).ToArray();
    }

    [Fact]
    public void AFinishedLocalGameIsListedAndReplaysMoveByMoveToTheSameEnd()
    {
        // Seeds UnityEngine.Random before boot, so whatever the game draws from it repeats on each
        // run.
        Random.InitState(3);
        Game.Boot();
        Game.Do("click UIRoot/StartGuidePopup(Clone)/skipBtn");
        Game.Do("click " + Menu + "soloBtn");
        Game.Do("click UIRoot/RoomGameUI(Clone)/startBtn");
        Game.Do("wait 2");
        Game.Do("click " + G + "decks/deck1");
        Game.Do("click " + Oper + "confirmBtn");
        // At most 300 steps; the loop stops as soon as the end popup exists.
        for (int step = 0; step < 300 && Game.Find(End) == null; step++)
        {
            PlayStep();
        }
        string end = Board();
        // The first row of the end popup is taken as the winner; whether its name is guest decides
        // which result text the replay row must show.
        bool won = Game.Find(End + "/content/GameEndPlayerItem(Clone)/playerName").GetComponent<TMP_Text>().text == "guest";
        Game.Do("click " + End + "/closeBtn");
        Game.Do("wait 3");

        Game.Do("click " + Menu + "replayBtn");
        Assert.Equal(new[] { won ? "Victory" : "Defeat" }, RowTexts("resTxt"));
        Assert.Equal(new[] { "Solo" }, RowTexts("gameTypeTxt"));
        Game.Do("click " + Rows + "/ReplayItem(Clone)/replayBtn");
        Game.Do("wait 2");
        // At the start of the replay the board must differ from the final one, so the later
        // equality shows the moves were actually replayed.
        Assert.NotEqual(end, Board());
        for (int step = 0; step < 300 && Game.Find(End) == null; step++)
        {
            Game.Do("click " + G + "operateArea/Replay/nextBtn");
        }
        Assert.Equal(end, Board());
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void RowsAreNewestFirstAndTellWonFromLost()
    {
        Game.Boot();
        Game.Do("click UIRoot/StartGuidePopup(Clone)/skipBtn");
        DataManager data = DataManager.GetInst();
        for (int id = 1; id <= 2; id++)
        {
            GameReplayInfo info = new GameReplayInfo { ReplayId = id, Timestamp = id * 60000L, GameType = 1, CanReplay = true };
            // Replay 1 gives player 0 rank 1 and robot -1 rank 2 at time 60000; replay 2 swaps the
            // ranks at time 120000. Newest first puts replay 2 (rank 2, Defeat) before replay 1
            // (rank 1, Victory).
            info.PlayerRankds[0] = id;
            info.PlayerRankds[-1] = 3 - id;
            data.Save(id.ToString(), info);
        }
        // The records are saved under their ids as strings, and the index names them by RepId.
        data.Save(new LocalReplay { RepId = { 1, 2 } });
        Game.Do("click " + Menu + "replayBtn");
        Assert.Equal(new[] { "Defeat", "Victory" }, RowTexts("resTxt"));
        Assert.Equal(new[] { Util.GameUtil.TimestampToStr(120000), Util.GameUtil.TimestampToStr(60000) }, RowTexts("timeTxt"));
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void AnEmptyReplayIndexListsNothing()
    {
        Game.Boot();
        Game.Do("click UIRoot/StartGuidePopup(Clone)/skipBtn");
        DataManager.GetInst().Save(new LocalReplay());
        Game.Do("click " + Menu + "replayBtn");
        Assert.Equal(0, Game.Find(Rows).transform.childCount);
        Assert.Empty(Game.Errors);
    }
}
