/*
 * Checks the painting evaluators on pictures built pixel by pixel. Each Fact hands one static
 * scenario to Sandbox.Run with a new folder, so saved histograms and prefs start empty.
 * ScorePaintings boots the game, evaluates four paintings, and checks their scores and saved .hist
 * files. Sameness and Islands call HistogramEvaluator and ColorEvaluator directly, without
 * booting.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EvaluationTests
{
    static readonly Color Red = new Color(0.8f, 0.1f, 0.1f), Blue = new Color(0.1f, 0.2f, 0.8f), Yellow = new Color(0.95f, 0.8f, 0.1f);
    /// <summary>
    /// The palette order fixes the indices of the score arrays: white 0, black 1, red 2, yellow 3,
    /// blue 4. The six-entry arrays add a last slot for samples that match no palette colour.
    /// </summary>
    static readonly Color[] Palette = { Color.white, Color.black, Red, Yellow, Blue };

    [Fact]
    public void Paintings_get_originality_colour_and_stroke_scores_and_a_new_game_forgets_them() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(EvaluationTests), nameof(ScorePaintings));

    [Fact]
    public void Sameness_is_zero_for_equal_pictures_and_one_for_pictures_sharing_no_colour() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(EvaluationTests), nameof(Sameness));

    [Fact]
    public void Regions_over_24_samples_are_islands_and_colours_off_the_palette_are_counted_apart() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(EvaluationTests), nameof(Islands));

    /// <summary>
    /// Calls pixel once for every (x, y) of a square texture, so any picture is a rule from
    /// coordinates to colour.
    /// </summary>
    public static Texture2D Picture(int size, Func<int, int, Color> pixel)
    {
        var texture = new Texture2D(size, size);
        for (int y = 0; y < size; y++)
            for (int x = 0; x < size; x++)
                texture.SetPixel(x, y, pixel(x, y));
        return texture;
    }

    /// <summary>
    /// On 512 columns, x below 256 gives exactly half red and half blue.
    /// </summary>
    static Texture2D RedAndBlue() => Picture(512, (x, y) => x < 256 ? Red : Blue);

    /// <summary>
    /// Each call makes one stroke: every point is fed in with a 0.1 s frame after it, and
    /// DumpStroke closes the stroke.
    /// </summary>
    static void Draw(StrokeRecorder strokes, params Vector3[] points)
    {
        foreach (var p in points)
        {
            strokes.UpdateStroke(p);
            EngineLoop.Frame(0.1f);
        }
        strokes.DumpStroke();
    }

    /// <summary>
    /// timeSpent is set before Finalize, and 30 gives the base price of 20 (30 / 1.5). The score is
    /// ready only later, so the loop waits for score.valid.
    /// </summary>
    static Painting Evaluate(Texture2D picture, StrokeRecorder strokes)
    {
        var painting = Painting.Create(new Mesh(), new Material(Shader.Find("Standard")));
        painting.timeSpent = 30;
        painting.Finalize(strokes, Palette, picture);
        Act.RunUntil(() => painting.score.valid, 600);
        return painting;
    }

    static void ScorePaintings()
    {
        Game.Boot();
        var strokes = new StrokeRecorder();
        // Two strokes, of length 40 and 30, give brushStrokes 2 / 50 and brushLength 35 / 1000,
        // their mean length of 35.
        Draw(strokes, new Vector3(0, 0), new Vector3(20, 0), new Vector3(40, 0));
        Draw(strokes, new Vector3(0, 0), new Vector3(0, 30));
        var first = Evaluate(RedAndBlue(), strokes).score;
        var copy = Evaluate(RedAndBlue(), new StrokeRecorder()).score;
        // Rows below 128 of 512 are yellow, a quarter of the picture, which gives dominance 0.75
        // white and 0.25 yellow and originality 0.25.
        var other = Evaluate(Picture(512, (x, y) => y < 128 ? Yellow : Color.white), new StrokeRecorder()).score;
        var blank = Evaluate(Picture(512, (x, y) => Color.white), new StrokeRecorder()).score;

        Assert.Equal(0.02f, first.colorComplexity, 4);
        Assert.Equal(new[] { 0f, 0f, 0.5f, 0f, 0.5f, 0f }, first.colorDominance);
        Assert.Equal(2 / 50f, first.brushStrokes, 4);
        Assert.Equal(35 / 1000f, first.brushLength, 4);
        Assert.Equal(20f, first.basePrice, 3);
        // Against the shipped histogram of a blank canvas, the first painting is as original as it
        // differs from white; a blank canvas is not original at all.
        Assert.Equal(1f, first.originality, 4);
        Assert.Equal(0f, copy.originality);
        Assert.Equal(0.25f, other.originality, 4);
        Assert.Equal(0f, blank.originality);
        Assert.Equal(new[] { 0.75f, 0f, 0f, 0.25f, 0f, 0f }, other.colorDominance);
        // Four Evaluate calls leave four .hist files; starting a new game through Clear deletes
        // them.
        Assert.Equal(4, Directory.GetFiles(HistogramEvaluator.histSavePath, "*.hist").Length);

        Player.Instance.Clear();
        Assert.Empty(Directory.GetFiles(HistogramEvaluator.histSavePath, "*.hist"));
    }

    static void Sameness()
    {
        var redAndBlue = HistogramEvaluator.Create(RedAndBlue());
        // A histogram read back from its file compares as the one it was saved from.
        var saved = HistogramEvaluator.Create(Directory.GetFiles(HistogramEvaluator.histSavePath, "*.hist").Single());
        Assert.Equal(0f, saved.EvaluateSameness(redAndBlue));
        Assert.Equal(0f, redAndBlue.EvaluateSameness(HistogramEvaluator.Create(RedAndBlue())));
        var red = HistogramEvaluator.Create(Picture(512, (x, y) => Red));
        // Red against blue shares no colour and scores 1; red against half red, half blue scores
        // 0.5.
        Assert.Equal(1f, red.EvaluateSameness(HistogramEvaluator.Create(Picture(512, (x, y) => Blue))), 4);
        Assert.Equal(0.5f, red.EvaluateSameness(redAndBlue), 4);
    }

    static void Islands()
    {
        // A 5x5 black block is an island, a 4x6 one is not; one green sample matches no palette colour.
        var picture = Picture(20, (x, y) =>
            x < 5 && y < 5 ? Color.black : x >= 10 && x < 14 && y >= 10 && y < 16 ? Color.black : x == 19 && y == 0 ? Color.green : Color.white);
        // 20 x 20 gives 400 samples: 25 + 24 black, one green and 350 white. The two islands are
        // the 5x5 block and the white ground, and green lands in the sixth slot.
        var result = ColorEvaluator.Create(picture).EvaluteColors(Palette);
        Assert.Equal(2, result.colorIslands);
        Assert.Equal(new[] { 400 - 49 - 1, 49, 0, 0, 0, 1 }, result.colorQuantity);

        // Area counts take every pixel of the picture to its nearest palette colour, green to yellow.
        Assert.Equal(new[] { 400 - 49 - 1, 49, 0, 1, 0 }, ColorEvaluator.Create(picture).CountColorAreas(Palette));
    }
}
