/*
 * Checks the win scene ActWin3.1. Three stored paintings go into the player's history, then the
 * end objects are built with four frames and two visitor spawners. The test then checks the filled
 * frames, the unlocked-act bit, the credits scroll, the Escape menu, and a visitor leaving. Frame
 * writes one frame description so the four differ only in name and x.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EndGameTests
{
    [Fact]
    public void The_end_scene_hangs_the_sold_paintings_runs_the_credits_and_lets_visitors_come_and_go() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(EndGameTests), nameof(End));

    /// <summary>
    /// Places the frame at (x, 0, 4); its Painting child carries an InteractablePainting that uses
    /// the Stand one unit in front.
    /// </summary>
    static string Frame(int i, float x) => @"{ 'name': 'Frame" + i + "', 'position': [" + x + @", 0, 4], 'children': [ { 'name': 'Painting',
        'components': [ { 'type': 'InteractablePainting', 'interactionTransform': '@Stand' } ], 'children': [ { 'name': 'Stand', 'position': [0, 0, -1] } ] } ] }";

    static void End()
    {
        UnityEngine.Random.InitState(2);
        Game.Boot();
        var colors = new[] { new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1) };
        foreach (var color in colors)
            Player.Instance.AddHistoricalPainting(Painting.Create(new Mesh(), null, EvaluationTests.Picture(4, (x, y) => color), new PaintingScore { name = color.ToString(), valid = true }));
        SceneManager.LoadScene("ActWin3.1");
        // The loaded scene becomes active on the next frame, so objects are built after this
        // frame.
        EngineLoop.Frame(1f / 30f);
        Game.Build(Act.Camera);
        Game.Build(@"{ 'name': 'End', 'components': [ { 'type': 'EndGameSequencer', 'epilogueText': [ { 'text': 'And so it ends.', 'duration': 1 } ] },
            { 'type': 'EndGamePaintingFiller' },
            { 'type': 'EndGameAgentSpawner', 'agentSpawnLocation': '@Spawn', 'agentSpawnOrder': [ 'Customer.Pleb', 'Customer.Mats' ], 'agentSpawnInterval': 1 } ],
          'children': [ { 'name': 'NavPath', 'components': [ { 'type': 'NavPath', 'path': [ '@Door', '@Inside' ] } ],
              'children': [ { 'name': 'Door', 'position': [0, 0, -6.5] }, { 'name': 'Inside', 'position': [0, 0, -4] } ] },
            { 'name': 'Exit', 'tag': 'Exit', 'position': [0, 0, -6.5], 'components': [ { 'type': 'Exit' } ] },
            { 'name': 'Spawn', 'position': [0, 0, -8] }, " + Frame(1, -3) + ", " + Frame(2, 0) + ", " + Frame(3, 3) + ", " + Frame(4, 6) + " ] }");
        // A spawn order naming no stored visitor brings nobody and lets the game run on.
        Game.Build("{ 'name': 'Nobody', 'components': [ { 'type': 'EndGameAgentSpawner', 'agentSpawnLocation': '@', 'agentSpawnOrder': [ 'Nobody' ] } ] }");
        EngineLoop.Frame(1f / 30f);

        var frames = Object.FindObjectsOfType<InteractablePainting>();
        // The filled frames must hold the three stored colours, read from pixel (1,1) of each
        // painting's texture.
        Assert.Equal(colors.OrderBy(c => c.r), frames.Where(f => f.container.hasPainting).Select(f => f.container.GetPainting().source.GetPixel(1, 1)).OrderBy(c => c.r));
        // With three paintings for four frames, exactly one frame stays empty, and it must be
        // locked.
        Assert.True(frames.Single(f => !f.container.hasPainting).isLocked);
        // Masks bit 2 of the saved unlocked-act flags, which reaching this end scene sets.
        Assert.Equal(2, PlayerPrefs.GetInt(EndlessOptionTree.PrefsString) & 2);

        var credits = UISystem.instance.GetPanel<CreditsUI>(UISystem.Panel.CREDITS).transform.Find("creditsScrollContent") as RectTransform;
        EngineLoop.Run(10f);
        // After 10 s the credits content has scrolled to a y between 90 and 100.
        Assert.InRange(credits.anchoredPosition.y, 90, 100);

        Input.SetKey(KeyCode.Escape, true);
        EngineLoop.Frame(1f / 30f);
        Assert.Equal(UISystem.Panel.GAME_MENU | UISystem.Panel.OVERLAY, UISystem.instance.panelStates);
        Input.SetKey(KeyCode.Escape, false);
        // Escape must be released for a frame before a second press counts. That second press
        // brings the state back from the menu and overlay to CREDITS.
        EngineLoop.Frame(1f / 30f);
        Input.SetKey(KeyCode.Escape, true);
        EngineLoop.Frame(1f / 30f);
        Assert.Equal(UISystem.Panel.CREDITS, UISystem.instance.panelStates);

        var visitor = Object.FindObjectsOfType<EndGameAgentController>().First();
        // A destroyed Unity object tests as false, so this waits up to 600 s for the first visitor
        // to leave and be removed.
        Act.RunUntil(() => !visitor, 600);
        Game.AssertNoErrors();
    }
}
