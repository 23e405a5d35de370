/*
 * Checks the event, UI, audio-pool and scene managers after a normal boot by calling them directly
 * through GameManager and the managers' GetInst accessors. The event tests register listeners on
 * plain GameObjects, dispatch events and compare what each listener recorded. The popup test
 * tracks the CanvasGroup interactable flags while popups open and close. The audio and scene tests
 * repeat the same call and check that nothing piles up and that each load finishes.
 */
using System.Collections.Generic;
using BaseUI;
using Managers;
using UnityEngine;
using Xunit;

/// <summary>The managers as GameManager creates and initialises them at boot.</summary>
public class ManagersTests
{
    /// <summary>
    /// Event id the tests listen on and dispatch. Probe + 1 is used as a second, unrelated id.
    /// </summary>
    private const int Probe = 99001;

    [Fact]
    public void EventsReachMatchingListenersInPriorityOrder()
    {
        Game.Boot();
        EventManager events = GameManager.GetEventManager();
        GameObject a = new GameObject("a"), b = new GameObject("b");
        List<string> heard = new List<string>();
        // The fourth argument is -1 here, while the next test passes 3 in that place as a wait
        // count.
        events.ListenEvent(a, Probe, p => heard.Add("a200"), -1, null, 200);
        events.ListenEvent(b, Probe, p => heard.Add("b50"), -1, null, 50);
        // This listener has no priority given and a filter of color red, so only payloads with
        // that color reach it.
        events.ListenEvent(b, Probe, p => heard.Add("red" + p["n"]), -1, new Dictionary<string, object> { { "color", "red" } });
        events.DispatchEvent(Probe, new Dictionary<string, object> { { "color", "blue" }, { "n", 1 } });
        events.DispatchEvent(Probe, new Dictionary<string, object> { { "color", "red" }, { "n", 2 } });
        // The lower priority value runs first. The blue dispatch reaches b50 and then a200. The
        // red dispatch also reaches the filtered listener, between them, which places its default
        // priority between 50 and 200.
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
        // With a wait count of 3, the listener skips two dispatches, so it hears only dispatches 3
        // and 4: fromThird ends at 2 while every ends at 4.
        events.ListenEvent(parent, Probe, p => fromThird++, 3);
        events.ListenEvent(parent, Probe + 1, p => other++);
        events.ListenPayloadEvent(child, Probe, obj => childHeard += (int)obj);
        for (int i = 0; i < 4; i++)
        {
            events.DispatchPayloadEvent(Probe, 10);
        }
        Assert.Equal((4, 2, 40), (every, fromThird, childHeard));
        // This removes only the parent's Probe listeners. The child's listener still adds 10,
        // reaching 50.
        events.UnlistenEvent(parent, Probe);
        events.DispatchPayloadEvent(Probe, 10);
        Assert.Equal((4, 2, 50), (every, fromThird, childHeard));
        // Unlisten on the parent also removes its child's listener, because childHeard stays at
        // 50. It removes the parent's Probe + 1 listener too, so other stays at 0.
        GameManager.Unlisten(parent);
        events.DispatchPayloadEvent(Probe, 10);
        events.DispatchEvent(Probe + 1);
        Assert.Equal((50, 0), (childHeard, other));
    }

    [Fact]
    public void APopupPushedOverAnotherIsClosedAndTheOneBelowTakesInputAgain()
    {
        Game.Boot();
        CanvasGroup root = Game.Find("UIRoot").GetComponent<CanvasGroup>();
        BasePopup first = Game.Ui<Splendor.StartGuidePopup>();
        // Settings is pushed on top of the start guide that boot opened.
        UIManager.GetInst().PushPopup<Splendor.SettingsPopup>(new Splendor.SettingsPopupFactory(), null, PopupAniType.ZoomIn);
        Game.Do("click UIRoot/StartGuidePopup(Clone)/skipBtn");
        // While settings is on top, the guide underneath ignores the skip click.
        Assert.NotNull(Game.Find("UIRoot/StartGuidePopup(Clone)"));
        Game.Do("click UIRoot/SettingsPopup(Clone)/closeBtn");
        Assert.Null(Game.Find("UIRoot/SettingsPopup(Clone)"));
        Assert.True(first.GetComponent<CanvasGroup>().interactable);
        // With any popup still open, the UIRoot CanvasGroup stays non-interactable. Only after the
        // last popup closes does it take input again.
        Assert.False(root.interactable);
        Game.Do("click UIRoot/StartGuidePopup(Clone)/skipBtn");
        Assert.Null(Game.Find("UIRoot/StartGuidePopup(Clone)"));
        Assert.True(root.interactable);
        Assert.Empty(Game.Errors);
    }

    [Fact]
    public void ASoundsSourceGoesBackToItsPoolAfterEachPlay()
    {
        Game.Boot();
        GameObject parent = new GameObject("parent");
        for (int i = 0; i < 3; i++)
        {
            // Each play is given four waits to finish before the next one starts.
            AudioManager.GetInst().PlaySoundByPath("gameaudios.ab", "PickElement", parent);
            Game.Do("wait 4");
        }
        Assert.Empty(parent.GetComponentsInChildren<AudioSource>(true));
        // After three plays, no source is left under the parent and the pool holds exactly one, so
        // every play reused the same source.
        Assert.Single(ObjectPoolManager.GetInst().GetComponentsInChildren<AudioSource>(true));
    }

    [Fact]
    public void LoadingTheSceneShownLoadsItAgain()
    {
        Game.Boot();
        for (int i = 0; i < 2; i++)
        {
            // The log is cleared before each load, so the second check cannot pass on the first
            // load's line.
            Game.Log.Clear();
            LoadSceneManager.GetInst().LoadScene("MainScene");
            Game.Do("wait 1");
            Assert.Contains("[SceneLoader] OnLoadFinish()...", Game.Log);
        }
        Assert.Empty(Game.Errors);
    }
}
