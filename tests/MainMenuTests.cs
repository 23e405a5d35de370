/*
 * Drives the main menu through the Game helpers: each test boots a fresh game, clicks or types at
 * UI paths and reads back texts, components and PlayerPrefs. BootPastGuide dismisses the
 * start-guide popup only when it is shown. Tests that check what is kept take the data folder
 * returned by the first boot and boot again with it, then look for the same values. Most tests end
 * by asserting that Game.Errors stayed empty.
 */
using System.Linq;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Game;
using Xunit;

public class MainMenuTests
{
    /// <summary>
    /// Path prefixes of the cloned menu and popup objects under UIRoot, joined with child names to
    /// build the paths the Do, Find and Text helpers take.
    /// </summary>
    private const string Menu = "UIRoot/SplendorMainMenu(Clone)/";
    private const string Info = "UIRoot/PlayerInfoPopup(Clone)/";
    private const string Settings = "UIRoot/SettingsPopup(Clone)/";

    /// <summary>Boots (again, with data, to see what was kept) and skips the first-start guide offer if it is shown.</summary>
    private static string BootPastGuide(string data = null)
    {
        // Game.Boot returns the data folder it used, so passing it back in makes a later boot read
        // what an earlier boot saved.
        data = Game.Boot(data: data);
        // The guide offer can be absent, for example on a reboot after it was already dismissed,
        // so it is only skipped when found.
        if (Game.Find("UIRoot/StartGuidePopup(Clone)") != null)
        {
            Game.Do("click UIRoot/StartGuidePopup(Clone)/skipBtn");
        }
        return data;
    }

    [Fact]
    public void MainMenuShowsLevelAndExpHidesOnlineOfflineAndSpinsElements()
    {
        BootPastGuide();
        // A new profile shows level 1 with 0 of 30 experience.
        Assert.Equal("1", Text(Menu + "playerInfo/lvTxt"));
        Assert.Equal("0/30", Text(Menu + "playerInfo/expTxt"));
        // In this boot, which does not pass the Net option that the online tests use, the online
        // button object is inactive.
        Assert.False(Game.Ui<Splendor.SplendorMainMenu>().transform.Find("onlineBtn").gameObject.activeSelf);
        Game.Do("wait 6");
        // Assert.Contains with a predicate passes if at least one of ele1 to ele5 has turned away
        // from a z angle of 0 after the wait.
        Assert.Contains(Enumerable.Range(1, 5), i => Game.Find(Menu + "elements/ele" + i).transform.localEulerAngles.z != 0);
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void EditedProfileIsShownSavedFlaggedForSyncAndLoadedOnNextStart()
    {
        string data = BootPastGuide();
        // The avatar and info popups are opened and closed once first, so the edit below runs on
        // popups that are opened a second time.
        Game.Do("click " + Menu + "playerInfo/infoPopupBtn");
        Game.Do("click " + Info + "avatar");
        Game.Do("click UIRoot/AvatarPopup(Clone)/closeBtn");
        Game.Do("click " + Info + "closeBtn");
        Game.Do("click " + Menu + "playerInfo/infoPopupBtn");
        Game.Do("type " + Info + "nameInput Ada");
        Game.Do("click " + Info + "avatar");
        // The avatar picker lists six avatars.
        Assert.Equal(6, Game.Find("UIRoot/AvatarPopup(Clone)/content").transform.childCount);
        Game.Do("click UIRoot/AvatarPopup(Clone)/content/Avatar_3");
        Assert.Equal("Avatar_3", Game.Find(Info + "avatar").GetComponent<Image>().sprite.name);
        Game.Do("click " + Info + "saveBtn");
        Assert.Equal("Ada", Text(Menu + "playerInfo/nameTxt"));
        // Saving stores the flag under DataManager.LOCAL_NEED_SYNC_PLAYER_INFO as the string "1".
        Assert.Equal("1", PlayerPrefs.GetString(DataManager.LOCAL_NEED_SYNC_PLAYER_INFO));

        // The reboot with the same data must show the saved name and avatar with no new edit.
        BootPastGuide(data);
        Assert.Equal("Ada", Text(Menu + "playerInfo/nameTxt"));
        Game.Do("click " + Menu + "playerInfo/infoPopupBtn");
        Assert.Equal("Avatar_3", Game.Find(Info + "avatar").GetComponent<Image>().sprite.name);
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void AnEmptyNameCannotBeSaved()
    {
        BootPastGuide();
        Game.Do("click " + Menu + "playerInfo/infoPopupBtn");
        // A type command with no text leaves the name input empty.
        Game.Do("type " + Info + "nameInput");
        Assert.False(Game.Find(Info + "saveBtn").GetComponent<Button>().interactable);
        Game.Do("click " + Info + "saveBtn");
        // The click on the disabled button does nothing: the popup stays open and the menu keeps
        // the default name "guest".
        Assert.NotNull(Game.Find("UIRoot/PlayerInfoPopup(Clone)"));
        Assert.Equal("guest", Text(Menu + "playerInfo/nameTxt"));
        Game.Do("type " + Info + "nameInput Bo");
        Assert.True(Game.Find(Info + "saveBtn").GetComponent<Button>().interactable);
    }

    [Fact]
    public void VolumesStayWithin0To10AreAppliedAndKept()
    {
        string data = BootPastGuide();
        Game.Do("click " + Menu + "settingsBtn");
        // Eleven presses are enough to reach 0 from any level from 0 to 10, and extra presses stay
        // at 0.
        for (int i = 0; i < 11; i++)
        {
            Game.Do("click " + Settings + "music/left");
        }
        // Sound goes left once and right twice, yet ends at 10: from a start of 10 it runs 10, 9,
        // 10 and then stays at the upper bound of 10.
        Game.Do("click " + Settings + "sound/left");
        Game.Do("click " + Settings + "sound/right");
        Game.Do("click " + Settings + "sound/right");
        Assert.Equal("0", Text(Settings + "music/value"));
        Assert.Equal("10", Text(Settings + "sound/value"));

        BootPastGuide(data);
        // After the reboot, the saved levels show on the AudioManager sources. Single() needs
        // exactly one looping source (music) at volume 0, and every non-looping source must be at
        // volume 1 for level 10.
        AudioSource[] sources = AudioManager.GetInst().GetComponentsInChildren<AudioSource>();
        Assert.Equal(0f, sources.Single(s => s.loop).volume);
        Assert.All(sources.Where(s => !s.loop), s => Assert.Equal(1f, s.volume));
        Game.Do("click " + Menu + "settingsBtn");
        Assert.Equal("0", Text(Settings + "music/value"));
    }

    [Fact]
    public void LanguageChangeRelocalizesOpenScreensAndIsKept()
    {
        string data = BootPastGuide();
        Assert.Equal("Solo", Text(Menu + "soloBtn/txt"));
        Game.Do("click " + Menu + "settingsBtn");
        // The dropdown offers exactly two languages, English at index 0 and the simplified Chinese
        // option at index 1.
        Assert.Equal(new[] { "English", "简体中文" }, Game.Find(Settings + "language/dropdown").GetComponent<TMP_Dropdown>().options.Select(o => o.text));
        // Selecting index 1 relabels both the menu underneath and the open settings popup at once,
        // without reopening either.
        Game.Do("select " + Settings + "language/dropdown 1");
        Assert.Equal("单人", Text(Menu + "soloBtn/txt"));
        Assert.Equal("设置", Text(Settings + "title"));

        BootPastGuide(data);
        Assert.Equal("单人", Text(Menu + "soloBtn/txt"));
        Game.Do("click " + Menu + "settingsBtn");
        // The dropdown reopens on the saved index 1.
        Assert.Equal(1, Game.Find(Settings + "language/dropdown").GetComponent<TMP_Dropdown>().value);
        Assert.Empty(Game.Errors);

        // A saved language that no row names starts in language 1, and a term with no row reads as itself.
        PlayerPrefs.SetString("language", "Klingon");
        BootPastGuide(data);
        Assert.Equal("Solo", Text(Menu + "soloBtn/txt"));
        Assert.Equal("txt_none", LocalizationManager.GetString("txt_none"));
        Assert.Empty(Game.Errors);
    }

    [Theory]
    [InlineData("skipBtn")]
    [InlineData("closeBtn")]
    public void GuideOfferClosedIsNotOfferedAgain(string button)
    {
        // This test calls Game.Boot directly instead of BootPastGuide because the offer must be on
        // screen before it is closed.
        string data = Game.Boot();
        Game.Do("click UIRoot/StartGuidePopup(Clone)/" + button);
        Assert.Null(Game.Find("UIRoot/StartGuidePopup(Clone)"));
        // Once the offer is closed, the menu beneath takes input again.
        Assert.True(Game.Find(Menu + "soloBtn").GetComponent<Button>().interactable);
        Assert.Empty(Game.Errors);

        // Both buttons record the dismissal in the data folder, so the next boot with that folder
        // shows no offer.
        Game.Boot(data: data);
        Assert.Null(Game.Find("UIRoot/StartGuidePopup(Clone)"));
    }
}
