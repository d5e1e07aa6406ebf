using System;

/// <summary>
/// The evaluation of a painting. Saved with the painting, and read by the customers' Lua scripts.
/// Every measure but timeSpent and basePrice runs from 0 to 1.
/// </summary>
[Serializable]
public class PaintingScore
{
    public string name;
    /// <summary>
    /// False until the evaluation has finished.
    /// </summary>
    public bool valid;
    public float timeSpent;
    public float originality;
    public float colorComplexity;
    /// <summary>
    /// The share of the canvas each palette colour covers, in palette order.
    /// </summary>
    public float[] colorDominance = new float[0];
    public float brushLength;
    public float brushTime;
    public float brushStrokes;
    public float brushVelocity;
    public float basePrice;
    public float complementaryColor;
}
