/*
 * Tests customer visits and their parts, each through Sandbox.Run in a new folder. Visit hangs a
 * good and a poor painting, waits for a bid on the first and a spoken remark on the second, then
 * waits for closing time. Criteria calls a customer's Lua criteria directly. Routine checks that a
 * coroutine state pauses under another state and restarts after it. Capacity counts customers
 * while they spawn every second. Good, Poor and Hang are reused by other test classes.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using MoonSharp.Interpreter;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CustomerTests
{
    /// <summary>
    /// Each read builds a new PaintingScore, so a test that changes one leaves the preset alone.
    /// </summary>
    public static PaintingScore Good => new PaintingScore
    {
        name = "Good", valid = true, timeSpent = 60, originality = 0.5f, colorComplexity = 0.1f, colorDominance = new[] { 0.5f, 0.5f },
        brushStrokes = 0.5f, brushVelocity = 0.1f, brushLength = 0.2f, basePrice = 40
    };

    public static PaintingScore Poor => new PaintingScore
    {
        name = "Poor", valid = true, timeSpent = 2, colorDominance = new[] { 1f, 0f }, brushStrokes = 0.02f, basePrice = 1
    };

    /// <summary>Hangs a stored painting of the given score in a frame, as loading a save does.</summary>
    public static Painting Hang(string frame, PaintingScore score, Color color)
    {
        // The painting reuses the easel's canvas mesh and material with an 8-pixel single-colour
        // picture, and goes straight into the frame's container without the painter walking there.
        var easel = Object.FindObjectOfType<InteractableEasel>();
        var painting = Painting.Create(easel.CanvasMesh, easel.CanvasMaterial, EvaluationTests.Picture(8, (x, y) => color), score);
        Act.Find<InteractablePainting>(frame).container.PutPainting(painting);
        return painting;
    }

    [Fact]
    public void Customers_come_in_and_judge_the_hung_paintings_through_their_scripts() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(CustomerTests), nameof(Visit));

    [Fact]
    public void A_criterion_gives_the_mean_distance_of_its_clauses_from_their_bounds() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(CustomerTests), nameof(Criteria));

    [Fact]
    public void The_spawner_keeps_the_number_of_customers_within_its_capacity() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(CustomerTests), nameof(Capacity));

    [Fact]
    public void A_routine_state_stops_when_it_is_left_and_starts_over_when_it_comes_back() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(CustomerTests), nameof(Routine));

    /// <summary>
    /// Inactive RawImages are searched too, so a bubble counts as showing the picture even while
    /// that image is hidden.
    /// </summary>
    public static bool Shows(Component bubble, Texture picture) => bubble.GetComponentsInChildren<RawImage>(true).Any(i => i.texture == picture);

    static void Visit()
    {
        // Seeds Unity's random generator so each run makes the same random draws.
        UnityEngine.Random.InitState(7);
        Act.Open();
        var good = Hang("Frame1/Painting", Good, Color.red);
        var poor = Hang("Frame2/Painting", Poor, Color.white);
        Object.FindObjectOfType<AgentSpawner>().OnFirstPaintingPlaced();

        // Waits up to 400 game seconds for both reactions to be on screen at once, tying each
        // bubble to its painting through the texture it shows.
        Act.RunUntil(() => Object.FindObjectsOfType<BidInstance>().Any(b => Shows(b, good.source))
            && Object.FindObjectsOfType<SpeechBubbleInstance>().Any(b => Shows(b, poor.source)), 400);
        var said = Object.FindObjectsOfType<SpeechBubbleInstance>().First(b => Shows(b, poor.source)).transform.Find("Content").GetComponent<Text>().text;
        Assert.Contains(said, new[] { "Is it finished?", "I could do that myself.", "Where has all the colour gone?", "Too grey for my taste.",
            "Boring.", "Wake me up when you paint something real." });
        Assert.True(Game.Logged("Loading script file CES_generated/en-gb/"));
        Assert.DoesNotContain(Object.FindObjectsOfType<BidInstance>(), b => Shows(b, poor.source));

        // At closing time every customer goes home.
        Act.RunUntil(() => DayCycle.instance.today.Hour >= 19, 400);
        var staying = Object.FindObjectsOfType<AICustomerPersona>();
        Assert.NotEmpty(staying);
        // At least one customer must still be in the scene at 19:00 for this check to mean
        // anything, and each one left must have excitement below -4000.
        Assert.All(staying, p => Assert.True(p.excitement < -4000));
        Game.AssertNoErrors();
    }

    static void Criteria()
    {
        Game.Boot();
        var persona = new GameObject("Visitor").AddComponent<AICustomerPersona>();
        persona.paintEvalScriptName = "Pleb.lua";
        EngineLoop.Frame(0.1f);
        // paintingEvalScript is private, so reflection reads the MoonSharp Script that the persona
        // built from Pleb.lua during the 0.1 s frame.
        var script = (Script)typeof(AICustomerPersona).GetField("paintingEvalScript", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(persona);
        var score = UserData.Create(new PaintingScore { timeSpent = 30, brushStrokes = 0.1f });
        // Lua tables index from 1, so this is the first criterion. Its valueFunc and func are Lua
        // functions called with the score wrapped as UserData.
        var criterion = script.Globals.Get("criteria").Table.Get(1).Table;
        // "score.timeSpent >= 20 and score.brushStrokes >= 0.04" is (|30 - 20| + |0.1 - 0.04|) / 2 away.
        Assert.Equal(5.03, script.Call(criterion.Get("valueFunc"), score).Number, 4);
        Assert.True(script.Call(criterion.Get("func"), score).Boolean);
        // The second criterion does not accept this score.
        Assert.False(script.Call(script.Globals.Get("criteria").Table.Get(2).Table.Get("func"), score).Boolean);
    }

    static IEnumerator Count(int[] frames)
    {
        // The counter lives in an array element because an iterator cannot take a ref parameter.
        // Each new Count resets it to 0, so a restart shows up as a low count.
        for (frames[0] = 0; ; frames[0]++)
            yield return null;
    }

    static void Routine()
    {
        Game.Boot();
        var agent = Game.Build("{ 'name': 'Visitor', 'components': [ { 'type': 'NavMeshAgent' }, { 'type': 'AgentActionSystem' } ] }").GetComponent<AgentActionSystem>();
        int[] frames = { 0 };
        agent.PushObjective(new AgentCoroutineState(context => Count(frames)));
        EngineLoop.Run(1f);
        // A state on top stops the routine, and once that state is gone the routine runs from its start.
        agent.PushObjective(new AgentCustomState());
        EngineLoop.Frame(1f / 30f);
        // Reads the count one frame after the custom state goes on top, then checks that it stays
        // unchanged for a further second.
        int stopped = frames[0];
        EngineLoop.Run(1f);
        Assert.Equal(stopped, frames[0]);
        agent.StopCurrentObjective();
        EngineLoop.Run(1f);
        // After one second at 30 frames per second, a restarted routine has counted about 30. One
        // that resumed from where it stopped would be near 60.
        Assert.InRange(frames[0], 25, 31);
    }

    static void Capacity()
    {
        Act.Open();
        var spawner = Object.FindObjectOfType<AgentSpawner>();
        // The capacity and spawn intervals are private fields, so reflection sets a capacity of 2
        // and a fixed 1 s interval.
        foreach (var (field, value) in new (string, object)[] { ("customerCapacity", 2), ("minSpawnInterval", 1f), ("maxSpawnInterval", 1f) })
            typeof(AgentSpawner).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(spawner, value);
        spawner.StartCustomerSpawning();
        int most = 0;
        // 300 frames of 1/30 s give 10 s, about ten spawn chances. Requiring the largest count to
        // equal 2 checks both that the capacity is reached and that it is never passed.
        for (int i = 0; i < 300; i++)
        {
            EngineLoop.Frame(1f / 30f);
            most = System.Math.Max(most, Object.FindObjectsOfType<AICustomerController>().Length);
        }
        Assert.Equal(2, most);
    }
}
