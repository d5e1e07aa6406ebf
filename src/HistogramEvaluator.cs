/*
 * Compares images by per-tile colour histograms. A Histogram splits a texture into a grid of tiles
 * and counts each tile's pixels into buckets per RGB channel, tagging the result with a new GUID.
 * Create with a texture builds one and writes it as JSON under histSavePath; the other factories
 * load one from a file or from JSON text. EvaluateSameness averages the per-tile differences,
 * giving 0 for identical histograms and at most 1.
 */
using System.IO;
using UnityEngine;


public class HistogramEvaluator
{
    [System.Serializable]
    private class Histogram
    {
        public HistogramChunk[] chunks;
        public int bucketsPerChannel;
        public string id = "";
        public int pixelsInChunk; // current contruct is me being lazy af because this is only meant for square images but whatever

        public Histogram(Texture2D texture, int bucketsPerChannel = 8, int splitBy = 16) // splitBy must be power of two
        {

            this.bucketsPerChannel = bucketsPerChannel;

            // Evaluated left to right: a 256x256 texture with splitBy 16 gives 256 / 16 * 256 / 16
            // = 256.
            pixelsInChunk = texture.width / splitBy * texture.height / splitBy;

            Color[] texColors = texture.GetPixels();

            chunks = new HistogramChunk[splitBy * splitBy];

            for (int i = 0; i < chunks.Length; i++)
            {
                // Chunks are structs, but indexing the array element assigns to the stored chunk
                // itself.
                chunks[i].r = new int[bucketsPerChannel];
                chunks[i].g = new int[bucketsPerChannel];
                chunks[i].b = new int[bucketsPerChannel];

                for (int j = 0; j < bucketsPerChannel; j++)
                {
                    chunks[i].r[j] = 0;
                    chunks[i].g[j] = 0;
                    chunks[i].b[j] = 0;
                }
            }

            int chunkWidth = texture.width / splitBy;
            int chunkHeight = texture.height / splitBy;

            for (int y = 0; y < texture.height; y++)
            {
                for (int x = 0; x < texture.width; x++)
                {
                    // Tiles are row-major: with 16-pixel tiles and splitBy 16, pixel (40, 20) goes
                    // to tile 2 + 1 * 16 = 18.
                    int idx = (x / chunkWidth) + (y / chunkHeight) * splitBy;

                    Color c = texColors[x + y * texture.width];
                    // The bucket is (int)(value * (buckets - 1)). With 8 buckets, 0.5 goes to
                    // bucket 3, and only a value of exactly 1.0 reaches bucket 7.
                    chunks[idx].r[(int)(c.r * (bucketsPerChannel - 1))]++;
                    chunks[idx].g[(int)(c.g * (bucketsPerChannel - 1))]++;
                    chunks[idx].b[(int)(c.b * (bucketsPerChannel - 1))]++;
                }
            }

            // Each construction gets a new id, so two histograms of the same image are not Equals.
            id = System.Guid.NewGuid().ToString();
        }
    }

    private HistogramEvaluator() { }

    [System.Serializable]
    private struct HistogramChunk
    {
        public int[] r, g, b;
    }
    private Histogram histogram;

    public static string histSavePath => Application.persistentDataPath + "/phists/";
    public static string defaultHistSavePath => Application.streamingAssetsPath + "/defaultPhists/";

    public static HistogramEvaluator Create(Texture2D texture)
    {
        var he = new HistogramEvaluator();
        he.histogram = new Histogram(texture);

        he.SaveToFile();

        return he;
    }
    public static HistogramEvaluator Create(string path)
    {
        return new HistogramEvaluator() { histogram = JsonUtility.FromJson<Histogram>(File.ReadAllText(path)) };
    }
    public static HistogramEvaluator CreateFromText(string text)
    {
        return new HistogramEvaluator() { histogram = JsonUtility.FromJson<Histogram>(text) };
    }

    private void SaveToFile()
    {
        SaveToFile(histSavePath + histogram.id + ".hist");
    }

    /// <summary>
    /// Creates histSavePath before writing. A path in any other folder needs that folder to exist
    /// already.
    /// </summary>
    public void SaveToFile(string path)
    {
        string str = JsonUtility.ToJson(histogram);
        Directory.CreateDirectory(histSavePath);
        File.WriteAllText(path, str);
    }

    /// <summary>
    /// Each channel's buckets sum to pixelsPerBlock, so one channel's absolute difference is at
    /// most 2 * pixelsPerBlock. Dividing the three-channel total by 6 * pixelsPerBlock gives 0 to
    /// 1. For example, an all-black tile against an all-white 256-pixel tile gives 3 * 512 / 256 /
    /// 6 = 1.
    /// </summary>
    private static float Compare(HistogramChunk a, HistogramChunk b, int bucketsPerChannel, int pixelsPerBlock)
    {
        // Supposed both histograms normolize to 1, so it's values of same bin have to be subtracted
        Vector3 accumulator = Vector3.zero;
        for (var i = 0; i < bucketsPerChannel; i++)
        {
            accumulator.x += Mathf.Abs(a.r[i] - b.r[i]);
            accumulator.y += Mathf.Abs(a.g[i] - b.g[i]);
            accumulator.z += Mathf.Abs(a.b[i] - b.b[i]);
        }

        return (accumulator.x + accumulator.y + accumulator.z) / (float)(pixelsPerBlock) / 6f; // *6f cus we have 3 channels, each normolize 2 times;
    }

    /// <summary>
    /// Walks a's chunks and uses a's bucket and pixel counts, so b must have the same grid and
    /// bucket count.
    /// </summary>
    private static float Compare(Histogram a, Histogram b)
    {
        float result = 0f;
        for (int i = 0; i < a.chunks.Length; i++)
        {
            var d = Compare(a.chunks[i], b.chunks[i], a.bucketsPerChannel, a.pixelsInChunk);
            result += d;
        }
        result /= a.chunks.Length;
        return result;
    }

    public float EvaluateSameness(HistogramEvaluator other) { return Compare(histogram, other.histogram); }

    public bool Equals(HistogramEvaluator obj) => histogram.id.Equals(obj.histogram.id);
}
