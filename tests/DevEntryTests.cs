/*
 * Each test boots through Game.Boot under a loader's name and then drives the UI with typed
 * "click" and "wait" commands through Game.Do. It checks the result through Canvas-relative paths
 * and the lines in Game.Log. Game.Boot clears the log and uses a fresh data folder unless one is
 * passed back in. The replay tests therefore hand the returned data string to a later boot so that
 * it sees what earlier runs saved. Every test ends by requiring that no line starting with
 * "Exception:" was logged.
 */
using System.Collections.Generic;
using System.Linq;
using Managers;
using Nice.Proto;
using Splendor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Game;
using Xunit;

/// <summary>The developer entry points and the older menu, each started by its loader's name as EnterGame starts it.</summary>
public class DevEntryTests
{
    private const string G = "UIRoot/SplendorGameUI(Clone)/";
    private const string End = "UIRoot/EndPopup(Clone)";

    /// <summary>
    /// Collects the label of each BaseBtn under the path, in the order GetComponentsInChildren
    /// returns them. Callers compare that order to the config order.
    /// </summary>
    private static string[] Texts(string path)
    {
        return Game.Find(path).GetComponentsInChildren<BaseUI.BaseBtn>().Select(b => b.GetComponentInChildren<TMP_Text>().text).ToArray();
    }

    [Fact]
    public void ThePreviewShowsEveryCardAndElement()
    {
        Game.Boot("SplendorTestLoader");
        // The sequences are compared element by element, so the preview must show every FoodConfig
        // card once, in the order findAll returns them.
        Assert.Equal(Configs.FoodConfig.findAll(new Dictionary<string, object>()).Select(c => c.id.ToString()),
            Game.Find("UIRoot/SplendorUI(Clone)/foods").GetComponentsInChildren<FoodCard>().Select(c => c.transform.Find("idTxt").GetComponent<TMP_Text>().text));
        Assert.Equal(Configs.FoodElementConfig.findAll(new Dictionary<string, object>()).Select(e => e.id),
            Game.Find("UIRoot/SplendorUI(Clone)/elements").GetComponentsInChildren<FoodElement>().Select(e => e.FoodElementId));
        Game.Do("click UIRoot/SplendorUI(Clone)/introTest");
        Assert.Contains("ShowIntro", Game.Log);
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void TheGameTestLoaderOpensTheGameScreenOffline()
    {
        Game.Boot("SplendorGameTestLoader");
        Assert.Equal(1, Game.Ui<SplendorGameUI>().GameType);
        Assert.NotNull(Game.Find(G + "operateArea/Game/cancelBtn"));
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void ReplayTestLogsTheSavedLocalReplays()
    {
        // The first boot has an empty data folder, so the saved-replay index logs as the empty
        // message "{ }".
        string data = Game.Boot("ReplayTest");
        Assert.Contains("{ }", Game.Log);
        // Stores replay 7 under key "7" and an index listing id 7. The second boot on the same
        // folder then logs both back.
        DataManager.GetInst().Save("7", new Nice.Proto.GameReplay { ReplayId = 7 });
        DataManager.GetInst().Save(new LocalReplay { RepId = { 7 } });
        Game.Boot("ReplayTest", data);
        Assert.Contains("{ \"repId\": [ 7 ] }", Game.Log);
        Assert.Contains("{ \"replayId\": 7 }", Game.Log);
        Assert.Empty(Game.Errors);
    }

    /// <summary>The balance tool plays robot-only games on its stage and logs the average number of rounds.</summary>
    private static string PlayStageAnalysis()
    {
        // Fixes the random seed before booting so that the exact counts asserted afterwards hold
        // from run to run.
        Random.InitState(1);
        string data = Game.Boot("StageSlnTest");
        Game.Do("wait 45");
        return data;
    }

    [Fact]
    public void StageSlnTestShowsTheStatusAndLogsTheAverageRounds()
    {
        PlayStageAnalysis();
        Assert.Equal("GameEndStatus", Text("StatusTxt"));
        string avg = Game.Log.Single(l => l.StartsWith("avg use "));
        // Takes the third space-separated field and parses it culture-independently, so "avg use
        // 12.5 …" gives 12.5 whatever the machine's decimal separator.
        float rounds = float.Parse(avg.Split(' ')[2], System.Globalization.CultureInfo.InvariantCulture);
        Assert.InRange(rounds, 5, 50);
        // The leading space in " restCount" is part of the match, and exactly 19 such lines are
        // required.
        Assert.Equal(19, Game.Log.Count(l => l.StartsWith(" restCount")));
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void TheSelfPlayHarnessesPackedCountsKeepTheirNeighbours()
    {
        // Each counter is set for id 2 first and then id 1. Reading both back as 2 and 3 shows
        // that writing one slot left its neighbour's value intact.
        GameSlnInfo info = new GameSlnInfo();
        info.SetElementNum(2, 3);
        info.SetElementNum(1, 2);
        info.SetPlayerFoodInfoNum(2, 3);
        info.SetPlayerFoodInfoNum(1, 2);
        info.SetElementStackNum(2, 3);
        info.SetElementStackNum(1, 2);
        Assert.Equal((2, 3), (info.GetElementNum(1), info.GetElementNum(2)));
        Assert.Equal((2, 3), (info.GetPlayerFoodInfoNum(1), info.GetPlayerFoodInfoNum(2)));
        Assert.Equal((2, 3), (info.GetElementStackNum(1), info.GetElementStackNum(2)));
    }

    [Fact]
    public void ReplayGameTestPlaysTheFirstSavedReplayToItsEnd()
    {
        string data = Game.Boot("ReplayGameTest");
        // With a fresh data folder there is no saved replay, so no game screen is found.
        Assert.Null(Game.Ui<SplendorGameUI>());
        // The stage analysis boots on its own new folder, and the replays it leaves there are used
        // from here on.
        data = PlayStageAnalysis();
        // The tool's games are saved as player 1's; list them as the guest's too.
        LocalReplay index = new LocalReplay();
        DataManager.GetInst().Load("1", typeof(LocalReplay), LocalReplay.Parser, ref index);
        DataManager.GetInst().Save("0", index);
        Game.Boot("ReplayGameTest", data);
        Game.Do("wait 2");
        // A replay shows GameType 3, against the 1 seen after the game test loader.
        Assert.Equal(3, Game.Ui<SplendorGameUI>().GameType);
        // Presses next at most 300 times and stops as soon as the end popup exists, so the
        // assertion below fails if the replay never ends.
        for (int step = 0; step < 300 && Game.Find(End) == null; step++)
        {
            Game.Do("click " + G + "operateArea/Replay/nextBtn");
        }
        Assert.Equal("Robot", Text(End + "/content/GameEndPlayerItem(Clone)/playerName"));
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void TheOlderMenuStartsASoloGameAgainstARobot()
    {
        Game.Boot("MainMenuUILoader");
        Material bg = Game.Find("UIRoot/MainMenuUI(Clone)/background/bg").GetComponent<Image>().material;
        Assert.True(bg.GetFloat("_OffsetUvX") > -1);
        Game.Do("click UIRoot/MainMenuUI(Clone)/startGameBtn");
        Game.Do("click UIRoot/GameStartUI(Clone)/btns/singleBtn");
        // The players list then holds the single robot item, the guest's only opponent.
        Game.Do("click UIRoot/GameStartUI(Clone)/singleArea/twoBtn");
        Game.Do("wait 2");
        Assert.Equal(new[] { "Robot Bun" }, Game.Find(G + "players").GetComponentsInChildren<PlayerInfoItem>().Select(p => p.transform.Find("nameTxt").GetComponent<TMP_Text>().text));
        Assert.IsType<RoundStartOperateStatus>(Game.Ui<SplendorGameUI>().CurrentStatus);
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void TheOlderMenuListsTheChaptersAndStartsAStage()
    {
        const string C = "UIRoot/ChapterUI(Clone)/";
        Game.Boot("MainMenuUILoader");
        Game.Do("click UIRoot/MainMenuUI(Clone)/chapterBtn");
        // The chapter buttons must match ChapterConfig's names in the same order.
        Assert.Equal(Configs.ChapterConfig.findAll(new Dictionary<string, object>()).Select(c => c.name), Texts(C + "chapterContent"));
        Game.Do("click " + C + "chapterContent/ChapterItem(Clone)");
        Assert.Equal(new[] { "1-1 First dishes", "1-2 A busy kitchen" }, Texts(C + "stageArea/stageContent"));
        Game.Do("click " + C + "stageArea/backBtn");
        // Back hides the stage area and shows the chapter list again.
        Assert.True(Game.Find(C + "chapterContent").activeSelf);
        Game.Do("click " + C + "chapterContent/ChapterItem(Clone)");
        Game.Do("click " + C + "stageArea/stageContent/StageItem(Clone)");
        Game.Do("wait 2");
        // A stage seats one item in the players list, as the solo game does.
        Assert.Single(Game.Find(G + "players").GetComponentsInChildren<PlayerInfoItem>());
        Assert.IsType<RoundStartOperateStatus>(Game.Ui<SplendorGameUI>().CurrentStatus);
        Assert.Empty(Game.Errors);
    }
}
