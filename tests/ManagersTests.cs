using System.Collections.Generic;
using System.IO;
using System.Linq;
using BaseUI;
using Configs;
using Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The managers as GameManager creates and initialises them at boot.</summary>
public class ManagersTests
{
    private const int Probe = 99001;

    [Fact]
    public void EventsReachMatchingListenersInPriorityOrder()
    {
        Game.Boot();
        EventManager events = GameManager.GetEventManager();
        GameObject a = new GameObject("a"), b = new GameObject("b");
        List<string> heard = new List<string>();
        events.ListenEvent(a, Probe, p => heard.Add("a200"), -1, null, 200);
        events.ListenEvent(b, Probe, p => heard.Add("b50"), -1, null, 50);
        events.ListenEvent(b, Probe, p => heard.Add("red" + p["n"]), -1, new Dictionary<string, object> { { "color", "red" } });
        events.DispatchEvent(Probe, new Dictionary<string, object> { { "color", "blue" }, { "n", 1 } });
        events.DispatchEvent(Probe, new Dictionary<string, object> { { "color", "red" }, { "n", 2 } });
        Assert.Equal(new[] { "b50", "a200", "b50", "red2", "a200" }, heard);
    }

    [Fact]
    public void AWaitCountDelaysAListenerAndUnlistenDropsAnObjectsListeners()
    {
        Game.Boot();
        EventManager events = GameManager.GetEventManager();
        GameObject parent = new GameObject("parent"), child = new GameObject("child");
        child.transform.SetParent(parent.transform);
        int every = 0, fromThird = 0, other = 0, childHeard = 0;
        events.ListenEvent(parent, Probe, p => every++);
        events.ListenEvent(parent, Probe, p => fromThird++, 3);
        events.ListenEvent(parent, Probe + 1, p => other++);
        events.ListenPayloadEvent(child, Probe, obj => childHeard += (int)obj);
        for (int i = 0; i < 4; i++)
        {
            events.DispatchPayloadEvent(Probe, 10);
        }
        Assert.Equal((4, 2, 40), (every, fromThird, childHeard));
        events.UnlistenEvent(parent, Probe);
        events.DispatchPayloadEvent(Probe, 10);
        Assert.Equal((4, 2, 50), (every, fromThird, childHeard));
        GameManager.Unlisten(parent);
        events.DispatchPayloadEvent(Probe, 10);
        events.DispatchEvent(Probe + 1);
        Assert.Equal((50, 0), (childHeard, other));
    }

    [Fact]
    public void TablesAreLoadedAndLookedUp()
    {
        Game.Boot();
        Assert.Equal(40, FoodConfig.findAll(new Dictionary<string, object> { { "lv", 1 } }).Count);
        Assert.Equal(2, StageConfig.findOne(new Dictionary<string, object> { { "playerNum", 2 }, { "online", false } }).id);
        Assert.Equal("Robot Tofu", RobotConfig.findById(4).name);
        Assert.Null(RobotConfig.findById(99));
        Assert.Null(StageConfig.findOne(new Dictionary<string, object> { { "playerNum", 5 } }));
        Assert.Empty(StageConfig.findAll(new Dictionary<string, object> { { "playerNum", 2L } }));
        RobotConfig.findAll(new Dictionary<string, object>()).Clear();
        Assert.Equal(4, RobotConfig.findAll(new Dictionary<string, object>()).Count);
    }

    [Fact]
    public void ADownloadedTableWinsOverTheShippedOne()
    {
        string data = Path.Combine(Path.GetTempPath(), "splendor-test-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(data, "Jsons"));
        File.WriteAllText(Path.Combine(data, "Jsons", "RobotConfig.json"), "[{\"id\": 1, \"name\": \"Downloaded\", \"avatar\": \"Avatar_2\"}]");
        Game.Boot(data: data);
        Assert.Equal("Downloaded", RobotConfig.findById(1).name);
        Assert.Single(RobotConfig.findAll(new Dictionary<string, object>()));
    }

    [Fact]
    public void DataIsSavedAndLoadedBackWithDefaults()
    {
        string data = Game.Boot();
        DataManager dm = GameManager.GetDataManager();
        Assert.False(dm.LoadLocal("7", out Nice.Proto.PlayerInfo none));
        Nice.Proto.PlayerInfo loaded = dm.Load("7", typeof(Nice.Proto.PlayerInfo), Nice.Proto.PlayerInfo.Parser,
            new Nice.Proto.PlayerInfo { PlayerName = "default" }, false);
        Assert.Equal("default", loaded.PlayerName);
        dm.Save("7", new Nice.Proto.PlayerInfo { PlayerName = "a name longer than the next one", Lv = 3 });
        dm.Save("7", new Nice.Proto.PlayerInfo { PlayerName = "short" });
        dm.SetLocalData("nick", "bob");
        Game.Boot(data: data);
        dm = GameManager.GetDataManager();
        Assert.True(dm.LoadLocal("7", out Nice.Proto.PlayerInfo back));
        Assert.Equal(("short", 0), (back.PlayerName, back.Lv));
        Assert.Equal("bob", dm.GetLocalData("nick"));
        Assert.Equal("", dm.GetLocalData("unset"));
    }

    [Fact]
    public void ATermIsLocalizedAndTheLanguageChangeIsKept()
    {
        string data = Game.Boot();
        Assert.Equal("Loading", LocalizationManager.GetString("txt_loading"));
        LocalizationManager.GetInst().ChangeLanguage("ChineseSimplified");
        Assert.Equal("加载中", LocalizationManager.GetString("txt_loading"));
        Game.Boot(data: data);
        Assert.Equal("ChineseSimplified", LocalizationManager.GetInst().CurrentLanguage());
        Assert.Equal("加载中", LocalizationManager.GetString("txt_loading"));
    }

    [Fact]
    public void TheVolumeIsSetAndKept()
    {
        string data = Game.Boot();
        AudioManager.GetInst().SetVolume(4, 7);
        Game.Boot(data: data);
        AudioManager audio = AudioManager.GetInst();
        Assert.Equal((4, 7), (audio.GameVolume().a, audio.GameVolume().b));
        Assert.Equal(new[] { 0.2f, 0.7f, 0.7f }, audio.GetComponentsInChildren<AudioSource>().Select(s => (float)System.Math.Round(s.volume, 2)));
        audio.SetVolume(10, 10, false);
        Assert.Equal(1f, audio.GetComponentsInChildren<AudioSource>()[1].volume);
        Assert.Equal(4, audio.GameVolume().a);
    }

    [Fact]
    public void APopupPushedOverAnotherIsClosedAndTheOneBelowTakesInputAgain()
    {
        Game.Boot();
        CanvasGroup root = Game.Find("UIRoot").GetComponent<CanvasGroup>();
        BasePopup first = Game.Ui<Splendor.StartGuidePopup>();
        UIManager.GetInst().PushPopup<Splendor.SettingsPopup>(new Splendor.SettingsPopupFactory(), null, PopupAniType.ZoomIn);
        Game.Do("click UIRoot/StartGuidePopup(Clone)/skipBtn");
        Assert.NotNull(Game.Find("UIRoot/StartGuidePopup(Clone)"));
        Game.Do("click UIRoot/SettingsPopup(Clone)/closeBtn");
        Assert.Null(Game.Find("UIRoot/SettingsPopup(Clone)"));
        Assert.True(first.GetComponent<CanvasGroup>().interactable);
        Assert.False(root.interactable);
        Game.Do("click UIRoot/StartGuidePopup(Clone)/skipBtn");
        Assert.Null(Game.Find("UIRoot/StartGuidePopup(Clone)"));
        Assert.True(root.interactable);
        Assert.Empty(Game.Errors);
    }
}
