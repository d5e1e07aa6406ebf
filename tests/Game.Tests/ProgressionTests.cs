/*
 * Checks fame-driven progression. Critic opens an act and unlocks tools with Punk fame. It then
 * pushes fame past the goal, so a critic's review shows on the win panel and leads to Act2.1. Cap,
 * Euphoria and HintOnce boot or load their own scenes and check the fame cap of the second act,
 * the win of the last act and a one-time hint.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ProgressionTests
{
    [Fact]
    public void Fame_past_the_goal_brings_the_critic_whose_review_opens_the_next_act() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(ProgressionTests), nameof(Critic));

    [Fact]
    public void In_the_second_act_fame_of_the_fine_art_factions_stops_rising_at_seven_tenths() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(ProgressionTests), nameof(Cap));

    [Fact]
    public void In_the_last_act_full_fame_after_the_buildup_wins_it() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(ProgressionTests), nameof(Euphoria));

    [Fact]
    public void A_fame_hint_is_shown_once() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(ProgressionTests), nameof(HintOnce));

    /// <summary>
    /// Counts live InformationInstance notices whose header child shows the given text.
    /// </summary>
    static int Notices(string header) =>
        Object.FindObjectsOfType<InformationInstance>().Count(n => n.transform.Find("header").GetComponent<Text>().text == header);

    static void Critic()
    {
        Act.Open();
        // Both tools unlock for Punk at fame 0.2.
        Game.Build("{ 'name': 'Unlocks', 'components': [ { 'type': 'UnlockSprayTool', 'forFactions': [ 'Punk' ], 'fameToUnlockAt': 0.2 }, " +
            "{ 'type': 'UnlockLazyTool', 'forFactions': [ 'Punk' ], 'fameToUnlockAt': 0.2 } ] }");
        CustomerTests.Hang("Frame1/Painting", CustomerTests.Good, Color.red);
        EngineLoop.Frame(1f / 30f);
        var painter = UISystem.instance.GetPanel<CanvasPainterUI>(UISystem.Panel.EASEL, false).painter;
        Assert.False(painter.IsLazyBrushEnabled);

        // One gain of 0.3 passes 0.2 and unlocks both tools at once. The further 0.1 then shows a
        // single Tool Unlocked notice for the two tools.
        Player.Instance.AddFame(AICustomerPersona.Faction.Punk, 0.3f);
        Assert.True(painter.IsSprayBrushEnabled);
        Assert.True(painter.IsLazyBrushEnabled);
        Player.Instance.AddFame(AICustomerPersona.Faction.Punk, 0.1f);
        EngineLoop.Frame(1f / 30f);
        Assert.Equal(1, Notices("Tool Unlocked"));

        // Seeding the pref with 3 lets the check show that the review adds bit 16 and keeps the
        // bits already set.
        PlayerPrefs.SetInt(EndlessOptionTree.PrefsString, 3);
        Player.Instance.AddFame(AICustomerPersona.Faction.Punk, 0.3f);
        Act.RunUntil(() => UISystem.instance.panelStates == UISystem.Panel.WIN_PANEL, 120);
        // The review sets the act's bit (Act1_1, 16) among the unlocked acts, cleared here before it.
        Assert.Equal(3 | 16, PlayerPrefs.GetInt(EndlessOptionTree.PrefsString));
        var win = UISystem.instance.GetPanel<WinUI>(UISystem.Panel.WIN_PANEL);
        // The review text may be either of two lines, so both are accepted.
        Assert.Contains(win.transform.Find("content").GetComponent<Text>().text,
            new[] { "Daring and new. The city will talk about this one.", "I have not seen anything like it." });
        Assert.Equal("Next act", win.actionButton.GetComponentInChildren<Text>().text);
        // The action button is kept so the test can check it is the same object after the option
        // displays below.
        var right = win.actionButton;

        win.actionButton.onClick.Invoke();
        Act.RunUntil(() => SceneManager.GetActiveScene().name == "Act2.1");

        // A review with one option after one with two shows only its own button.
        UISystem.instance.PushPanelState(UISystem.Panel.WIN_PANEL);
        var stay = new WinUI.ButtonSettings { requirements = () => true, onClick = () => { }, text = "Stay" };
        win.DisplayDoubleOption(new WinUIConfiguration(), stay, stay);
        win.DisplaySingleOption(new WinUIConfiguration(), stay);
        EngineLoop.Frame(1f / 30f);
        Assert.Same(right, win.actionButton);
        Game.AssertNoErrors();
    }

    static void Euphoria()
    {
        Game.Boot();
        SceneManager.LoadScene("Act3.1");
        EngineLoop.Frame(1f / 30f);
        Game.Build(Act.Camera);
        // The Act.Objects description is edited in place, swapping the basic tracker for a
        // WinProgressionTracker bound to Punk that leads to ActWin3.1.
        Game.Build(Act.Objects.Replace("'type': 'BasicProgressionTracker', 'loseSceneName': 'ActLoseBroke', 'faction1': 'Punk', 'faction2': 'Mats', 'agentName': 'Narcisse', 'fameForProgression': 0.6",
            "'type': 'WinProgressionTracker', 'winLevelName': 'ActWin3.1', 'faction': 'Punk'"));
        Game.Build(Act.Painter);
        EngineLoop.Run(3f);

        // The camera has no bloom; the buildup runs without it.
        Player.Instance.AddFame(AICustomerPersona.Faction.Punk, 0.95f);
        EngineLoop.Run(25f);
        // Fame of 0.95 for 25 s, then cut to 0.90 for 5 s, does not win, and the act is still
        // running.
        Player.Instance.AddFame(AICustomerPersona.Faction.Punk, -0.05f);
        EngineLoop.Run(5f);
        Assert.Equal("Act3.1", SceneManager.GetActiveScene().name);

        // Raising fame to 1.0 wins and loads ActWin3.1.
        Player.Instance.AddFame(AICustomerPersona.Faction.Punk, 0.1f);
        Act.RunUntil(() => SceneManager.GetActiveScene().name == "ActWin3.1");
        // The won act is offered in the endless tree from then on.
        UISystem.instance.PushPanelState(UISystem.Panel.MAIN_MENU);
        EngineLoop.Frame(1f / 30f);
        var menu = UISystem.instance.GetPanelObject(UISystem.Panel.MAIN_MENU);
        menu.SendMessage("OnEndlessButtonPressed");
        // Act3_1 is enabled in the endless tree, while Act3_2 stays locked.
        Assert.True(menu.transform.Find("EndlessOptionTree/Act3_1").GetComponent<Button>().interactable);
        Assert.False(menu.transform.Find("EndlessOptionTree/Act3_2").GetComponent<Button>().interactable);
        Game.AssertNoErrors();
    }

    static void Cap()
    {
        Game.Boot();
        SceneManager.LoadScene("Act2.1");
        EngineLoop.Frame(1f / 30f);
        // In Act2.1 a gain that starts below seven tenths is kept whole, so Designer reaches 0.8,
        // and the next 0.1, starting at 0.8, is dropped. Punk is not held back and reaches 0.9.
        Player.Instance.AddFame(AICustomerPersona.Faction.Designer, 0.8f);
        Player.Instance.AddFame(AICustomerPersona.Faction.Designer, 0.1f);
        Player.Instance.AddFame(AICustomerPersona.Faction.Punk, 0.8f);
        Player.Instance.AddFame(AICustomerPersona.Faction.Punk, 0.1f);
        Assert.Equal(0.8f, Player.Instance.GetFame(AICustomerPersona.Faction.Designer), 4);
        Assert.Equal(0.9f, Player.Instance.GetFame(AICustomerPersona.Faction.Punk), 4);
    }

    static void HintOnce()
    {
        Game.Boot();
        // Mats fame of 0.35 and then 0.45 shows the hint once, and its single entry is marked
        // triggered.
        Player.Instance.AddFame(AICustomerPersona.Faction.Mats, 0.35f);
        Player.Instance.AddFame(AICustomerPersona.Faction.Mats, 0.1f);
        EngineLoop.Frame(1f / 30f);
        Assert.Equal(1, Notices("Word gets around"));
        Assert.True(ProgressionTutorials.Instance.HintData.Single().hasTriggered);
    }
}
