/*
 * Scores a finished painting on a background thread. StartEvaluation builds the source histogram
 * and color evaluator on the calling thread. It then starts a worker that compares that histogram
 * against stored .hist files and bundled defaults, measures color use and stroke statistics, and
 * fills evalScore. A process-wide semaphore serializes histogram creation and the directory read
 * across all instances. Until the worker sets finished, evaluationScore returns a placeholder
 * marked invalid, and the completion callback runs on the worker thread; CreateFromStored wraps an
 * existing score with no thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

public class CanvasEvaluator: IDisposable
{
    public const int MaxColorIslands = 100;

    /// <summary>
    /// One permit, so it acts as a single lock shared by every evaluator, not one per instance.
    /// </summary>
    private static Semaphore histAccess = new Semaphore(1, 1);

    /// <summary>
    /// Volatile so the caller's thread sees the worker's write, which comes after every evalScore
    /// field is set.
    /// </summary>
    private volatile bool finished;
	private PaintingScore preEvalScore;
    private PaintingScore evalScore;
    private HistogramEvaluator histogram;
    private ColorEvaluator colorComplexity;
    private StrokeRecorder strokeRecord;
    private Color[] colorsUsed;
    /// <summary>
    /// Loaded once per process on the first StartEvaluation and reused by every later evaluation.
    /// </summary>
    private static string[] defaultPhists = null;

    private Thread thread;
    private Action<PaintingScore> onThreadComplete;

    private string histSavePath;

    public PaintingScore evaluationScore
    {
        // Before the worker finishes, callers get the placeholder with valid false but the real
        // timeSpent.
        get { return finished ? evalScore : preEvalScore; }
    }

    public static CanvasEvaluator StartEvaluation(
        Painting painting,
        Texture2D source,
        StrokeRecorder strokeRecord,
        Color[] colorsUsed,
        Action<PaintingScore> onEvaluationComplete)
    {
        if(defaultPhists == null) {
            defaultPhists = Resources.LoadAll<TextAsset>("defaultPhists").Select(a => a.text).ToArray();
        }
        if (!Directory.Exists(HistogramEvaluator.histSavePath))
        {
            Directory.CreateDirectory(HistogramEvaluator.histSavePath);
        }
        var eval = new CanvasEvaluator(painting, source, strokeRecord, colorsUsed, onEvaluationComplete);
        // Started only after construction, so the histogram, evaluators and scores already exist
        // when EvaluateAsync runs.
        eval.thread.Start();
        return eval;
    }

    public static CanvasEvaluator CreateFromStored(PaintingScore score)
    {
        return new CanvasEvaluator(score);
    }

    private CanvasEvaluator(Painting painting, Texture2D source, StrokeRecorder strokeRecord, Color[] colorsUsed, Action<PaintingScore> onEvaluationComplete)
    {
        if (!MonoSingleton<Player>.Instance.IsEndlessMode)
        {
            // Endless mode leaves the histogram null; the worker checks the same flag and skips
            // every use of it.
            histAccess.WaitOne();
            histogram = HistogramEvaluator.Create(source);
            histAccess.Release();
        }
        colorComplexity = ColorEvaluator.Create(source);
        this.strokeRecord = strokeRecord;
        this.colorsUsed = colorsUsed;
        this.onThreadComplete = onEvaluationComplete;
        thread = new Thread(EvaluateAsync);
		preEvalScore = new PaintingScore
		{
			name = string.Empty,
			valid = false,
			timeSpent = painting.timeSpent
		};
        evalScore = new PaintingScore
        {
            name = string.Empty,
            valid = true,
            timeSpent = painting.timeSpent
        };

        // Copied into a field so the worker thread reads this value rather than the static.
        histSavePath = HistogramEvaluator.histSavePath;
    }

    private CanvasEvaluator(PaintingScore score)
    {
        this.evalScore = score;
        // No thread is made, so Dispose does nothing and evaluationScore returns the stored score
        // at once.
        finished = true;
    }

    private void EvaluateAsync()
    {
        if (MonoSingleton<Player>.Instance.IsEndlessMode)
        {
            evalScore.originality = 1;
        }
        else
        {
            HistogramEvaluator[] hists;
            histAccess.WaitOne();
            try
            {
                string[] phistFiles = Directory.GetFiles(histSavePath, "*.hist");
                hists = phistFiles.Select(HistogramEvaluator.Create)
                    .Concat(defaultPhists.Select(HistogramEvaluator.CreateFromText))
                    .ToArray();
            }
            finally
            {
                // Released even when a stored histogram cannot be read, so later evaluations go on.
                histAccess.Release();
            }
            // Originality is the minimum sameness against every known histogram except any equal
            // to this painting's own, so the single lowest comparison decides it.
            evalScore.originality = Mathf.Min(
                hists
                    .Where(hist => !hist.Equals(histogram))
                    .Select(hist => histogram.EvaluateSameness(hist))
                    .ToArray());
        }
        var colors = colorComplexity.EvaluteColors(colorsUsed);

        // MaxColorIslands or more gives full complexity: 50 islands gives 0.5.
        evalScore.colorComplexity = Mathf.Clamp01(colors.colorIslands / (float)MaxColorIslands);
        // Each color's share of the total count: quantities 3 and 1 give 0.75 and 0.25.
        evalScore.colorDominance = colors.colorQuantity.Select(v => (float)v / (float)colors.colorQuantity.Sum()).ToArray();

        var res = strokeRecord.CalculateResults();
        // Each statistic is divided by a fixed ceiling and clamped to 0–1: a median length of 250
        // gives 0.25, a median time of 2 gives 0.5, and 100 strokes give 1.
        evalScore.brushLength = Mathf.Clamp01(res.medianLength / 1000f);
        evalScore.brushTime = Mathf.Clamp01(res.medianTime / 4f);
        evalScore.brushStrokes = Mathf.Clamp01(res.nStrokes / 50f);
		evalScore.brushVelocity = Mathf.Clamp01(res.velocity / 13000f);

		// A painting with timeSpent 90 gets basePrice 60.
		evalScore.basePrice = evalScore.timeSpent / 1.5f;

        // Set only after every field above, so a reader that sees finished true gets a complete
        // score.
        finished = true;

        onThreadComplete.Invoke(evalScore);
    }

    public static void ClearHistograms()
    {
        // Any IO error ends the loop silently, so some files can remain.
        try
        {
            if (Directory.Exists(HistogramEvaluator.histSavePath))
            {
                var files = Directory.GetFiles(HistogramEvaluator.histSavePath, "*.hist");
                foreach (var f in files)
                {
                    File.Delete(f);
                }
            }
        }
        catch (Exception)
        {

        }
    }

    public void Dispose()
    {
        // Blocks until evaluation ends; one made from a stored score has no thread.
        thread?.Join();
    }
}
