using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A canvas in the world: the painting's picture, its strokes and its evaluation. It is made on the
/// easel, hung in a frame once finished, and rebuilt from the save with its stored score.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class Painting : MonoBehaviour
{
    /// <summary>
    /// Local offset and rotation that turn a portrait canvas on its side.
    /// </summary>
    public static Vector3 LandscapeOffset = Vector3.zero;
    public static Quaternion LandscapeRotator = Quaternion.Euler(0, 0, 90);

    public Texture2D source { get; private set; }
    public StrokeRecorder strokeRecord { get; private set; }
    public bool isPortrait { get; set; } = true;
    /// <summary>
    /// Seconds spent painting, added up over every session at the easel.
    /// </summary>
    public float timeSpent { get; set; }

    private CanvasEvaluator evaluator;

    /// <summary>
    /// True once the evaluator is set up; the score stays invalid until the evaluation is done.
    /// </summary>
    public bool IsEvaluationReady => evaluator != null;

    /// <summary>
    /// Null before Finalize, then the evaluator's score: an invalid placeholder until it is done.
    /// </summary>
    public PaintingScore score => evaluator?.evaluationScore;

    public static Painting Create(Mesh mesh, Material material)
    {
        var go = new GameObject("Painting", typeof(MeshFilter), typeof(MeshRenderer));
        go.GetComponent<MeshFilter>().mesh = mesh;
        go.GetComponent<MeshRenderer>().sharedMaterial = material;
        return go.AddComponent<Painting>();
    }

    /// <summary>
    /// A finished painting, as stored: its picture is shown on the canvas and its score is kept.
    /// </summary>
    public static Painting Create(Mesh mesh, Material material, Texture2D source, PaintingScore score)
    {
        var painting = Create(mesh, material);
        painting.source = source;
        painting.GetComponent<MeshRenderer>().material.mainTexture = source;
        painting.evaluator = CanvasEvaluator.CreateFromStored(score);
        return painting;
    }

    /// <summary>
    /// Keeps the strokes and the picture of the finished canvas and evaluates them on a worker thread.
    /// </summary>
    public void Finalize(StrokeRecorder strokes, Color[] colorsUsed, Texture2D canvas)
    {
        strokeRecord = strokes;
        source = canvas;
        GetComponent<MeshRenderer>().material.mainTexture = canvas;
        evaluator = CanvasEvaluator.StartEvaluation(this, canvas, strokeRecord, colorsUsed, OnEvaluated);
    }

    private void OnEvaluated(PaintingScore evaluated)
    {
        Debug.Log("Painting evaluated, originality " + evaluated.originality);
    }

    /// <summary>
    /// Writes the picture as a PNG into the paintings folder of persistentDataPath.
    /// </summary>
    public void SaveToFile()
    {
        string folder = Application.persistentDataPath + "/paintings";
        Directory.CreateDirectory(folder);
        string fileName = string.IsNullOrEmpty(score?.name) ? DateTime.Now.ToFileTime().ToString() : score.name + "_" + DateTime.Now.ToFileTime();
        File.WriteAllBytes(folder + "/" + fileName + ".png", source.EncodeToPNG());
    }
}
