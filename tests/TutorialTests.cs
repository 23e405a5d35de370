using System.Collections.Generic;
using System.Linq;
using Configs;
using Managers;
using TMPro;
using UnityEngine;
using Util;
using Xunit;

/// <summary>The tutorial offered at first start: stage 6 against robot 4, run by the stage's guide chain.</summary>
public class TutorialTests
{
    private const string G = "UIRoot/SplendorGameUI(Clone)/";

    private static Splendor.SplendorGameUI Ui => Game.Ui<Splendor.SplendorGameUI>();

    private static void StartTutorial()
    {
        Game.Boot();
        Game.Do("click UIRoot/StartGuidePopup(Clone)/startBtn");
    }

    private static Guide ShownGuide()
    {
        return Game.Find("UIRoot").GetComponentsInChildren<Guide>().FirstOrDefault();
    }

    /// <summary>Lets a dialog line type out and taps on, or clicks what the shown guide points at; returns what was followed, or null.</summary>
    private static string Follow()
    {
        Game.Do("wait 3");
        if (Game.Find("UIRoot/Dialog(Clone)") is GameObject dialog && GameObject.Find("Canvas").transform.Find("FullMask").gameObject.activeSelf)
        {
            string line = dialog.transform.Find("content").GetComponent<TMP_Text>().text + " @" + dialog.GetComponent<RectTransform>().anchoredPosition.y
                + " " + Ui.CurrentStatus.GetType().Name;
            Game.Do("click FullMask");
            return line;
        }
        Guide guide = ShownGuide();
        if (guide == null)
        {
            return null;
        }
        string step = guide.name + (Game.Find("UIRoot/Glow(Clone)") != null ? " glow" : "");
        Game.Do("click UIRoot/" + GameUtil.StringToMap(GuideConfig.findById(int.Parse(guide.name.Substring(6))).guideParam)["pointPath"]);
        return step;
    }

    [Fact]
    public void TheTutorialRunsThroughItsDialogsAndPointersBackToAnUnblockedMenu()
    {
        StartTutorial();
        List<string> steps = new List<string>();
        for (string step = Follow(); step != null && steps.Count < 30; step = Follow())
        {
            steps.Add(step);
        }

        // A dialog line with where the dialog is and the game's operate status: while the last dialog waits for its
        // taps, the robot's move and the player's next turn are held back.
        string Line(string term, int y, string status = "RoundStartOperateStatus") => LocalizationManager.GetString(term) + " @" + y + " " + status;
        Assert.Equal(new[]
        {
            Line("dlg_welcome", 0), Line("dlg_take_three", 0), "Guide_602", "Guide_603", "Guide_604", "Guide_605",
            Line("dlg_reserve", -300), "Guide_608 glow", "Guide_609", "Guide_610",
            Line("dlg_cook", 0), "Guide_612", "Guide_613", "Guide_614",
            Line("dlg_bonus", 0, "WaitOtherPlayerOperateStatus"), Line("dlg_real_game", 0, "WaitOtherPlayerOperateStatus"),
        }, steps);
        Assert.Equal(2, ((Splendor.PlayerInfo)DataManager.GetInst().FindCacheData("playerInfo")).GuideId);
        Game.Do("click UIRoot/SplendorMainMenu(Clone)/soloBtn");
        Assert.NotNull(Game.Find("UIRoot/RoomGameUI(Clone)"));
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void AGuideTriggerFiresOnceAndTheNextGuideWaitsForThePreviousOneToFinish()
    {
        StartTutorial();
        Follow();
        Follow();
        Assert.Equal("Guide_602", ShownGuide().name);

        // 1007 (the player's turn is ready) started guide 601 and is what guide 606 waits for after 605.
        EventManager.GetInst().DispatchEvent(1007);
        Game.Do("wait 1");
        Assert.Null(Game.Find("UIRoot/Dialog(Clone)"));
        Assert.Equal("Guide_602", ShownGuide().name);

        Game.Do("click " + G + "elements/FoodElementStack_4/FoodElement_4_3");
        Assert.Equal((4, "Guide_602"), (Ui.FoodElementStacks[4].Elements.Count, ShownGuide().name));
        Game.Do("click " + G + "elements/FoodElementStack_1/FoodElement_1_3");
        Assert.Equal("Guide_603", ShownGuide().name);
        Assert.IsType<Splendor.SelectOneElementStatus>(Ui.CurrentStatus);
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void TheRecordedGuideIdGoesToTheRecordTheMenuReadsAndIsKeptAfterARestart()
    {
        string data = Game.Boot();
        // As after a guest login to the game server, which caches the player's server id.
        DataManager.GetInst().PutCacheData("playerId", 7);
        Game.Do("click UIRoot/StartGuidePopup(Clone)/startBtn");
        for (int i = 0; i < 12 && ShownGuide()?.name != "Guide_608"; i++)
        {
            Follow();
        }

        Game.Boot(data: data);
        Splendor.PlayerInfo player = (Splendor.PlayerInfo)DataManager.GetInst().FindCacheData("playerInfo");
        Assert.Equal((1, "guest"), (player.GuideId, player.PlayerName));
        Assert.Empty(Game.Errors);
    }
}
