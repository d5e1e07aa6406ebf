/*
 * Measures how a texture uses a given palette. Create keeps the texture and a full per-pixel
 * colour copy of it. EvaluteColors flood-fills that copy into regions of nearly equal colour,
 * giving pixel totals per palette entry and a count of regions larger than 24 pixels.
 * CountColorAreas instead reads the texture back through a render texture and assigns each pixel
 * to its nearest palette colour. During a fill, visit state lives in a FloodFillArray passed by
 * reference.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class ColorEvaluator
{
    /// <summary>
    /// Each value is a divisor. CountColorAreas divides every count by its square, and the
    /// pixelation field stays None, so counts are divided by 1.
    /// </summary>
    public enum PixelationFactor
    {
        None = 1,
        Low = 2,
        Medium = 4,
        High = 8,
        Extreme = 16,
        Ultra = 32,
        UltraPlus = 64,
        Insane = 128,
        WhyEvenBother = 256
    }
    public struct EvaluationResult
    {
        public int colorIslands;
        public int[] colorQuantity;
    }
    /// <summary>
    /// Flat, row-major colours; the height is colors.Length / width.
    /// </summary>
    struct ImageSample
    {
        public Color[] colors;
        public int width;
    }
    struct Point
    {
        public int x;
        public int y;
        public Point(int x = 0, int y = 0)
        {
            this.x = x;
            this.y = y;
        }
        public static Point operator +(Point a, Point b)
        {
            return new Point(a.x + b.x, a.y + b.y);
        }
    }
    /// <summary>
    /// Map values: -1 is not yet visited, -2 is pushed during the current fill, and 0 or more is
    /// the palette index of the region the pixel joined.
    /// </summary>
    struct FloodFillArray
    {
        public int[] map;
        public int width;
    }
    ImageSample sample;
    Texture source;
    PixelationFactor pixelation = PixelationFactor.None;

    public ColorEvaluator()
    {

    }

    /// <summary>
    /// Row-major lookup: with width 4, pixel (1, 2) is index 9.
    /// </summary>
    Color GetSamplePixel(int x, int y)
    {
        return sample.colors[y * sample.width + x];
    }

    public static ColorEvaluator Create(Texture2D texture)
    {
        ColorEvaluator ret = new ColorEvaluator();
        ret.sample = CreateSample(texture, 1);
        ret.source = texture;
        return ret;
    }

    /// <summary>
    /// Keeps every stepSize-th entry of the flat pixel array. Create passes 1, so the sample is an
    /// exact copy.
    /// </summary>
    static ImageSample CreateSample(Texture2D texture, int stepSize = 4)
    {
        ImageSample ret = new ImageSample();
        ret.width = texture.width / stepSize;
        Color[] colors = texture.GetPixels();
        ret.colors = new Color[colors.Length / stepSize];
        for (int i = 0; i < ret.colors.Length; i++)
        {
            ret.colors[i] = colors[i * stepSize];
        }
        return ret;
    }

    /// <summary>
    /// Scans row by row and starts a fill at each pixel not yet assigned, so each region is counted
    /// once.
    /// </summary>
    public EvaluationResult EvaluteColors(Color[] colors)
    {
        int colorIslands = 0;
        // Indexed by palette entry; the last entry, at colors.Length, counts the regions matching no
        // palette colour.
        int[] colorQuantity = new int[colors.Length + 1];
        FloodFillArray byIndex = new FloodFillArray();
        int height = sample.colors.Length / sample.width;


        byIndex.width = sample.width;
        byIndex.map = new int[sample.colors.Length];
        // Init
        for (int i = 0; i < byIndex.map.Length; i++)
        {
            byIndex.map[i] = -1;
        }
        int iterations = 0;
        // Stops after 40 * 40 = 1600 fills. Pixels not reached by then count toward nothing.
        for (int y = 0; y < height && iterations < 40 * 40; y++)
        {
            for (int x = 0; x < byIndex.width && iterations < 40 * 40; x++)
            {
                if (byIndex.map[y * byIndex.width + x] < 0)
                {
                    ColorResult result = FillFromPoint(ref byIndex, x, y, colors);
                    colorQuantity[result.colorIndex] += result.count;

                    // Regions of 24 pixels or fewer still add to colorQuantity but are not counted
                    // as islands.
                    if (result.count > 24) colorIslands++;
                    iterations++;
                }
            }
        }

        EvaluationResult er;
        er.colorIslands = colorIslands;
        er.colorQuantity = colorQuantity;
        return er;
    }

    struct ColorResult
    {
        public int colorIndex;
        public int count;
    }
    /// <summary>
    /// Fills with an explicit stack over eight neighbours, diagonals included. Every pixel is
    /// compared with the seed colour rather than its neighbour, so a gradual gradient does not
    /// chain into one region.
    /// </summary>
    ColorResult FillFromPoint(ref FloodFillArray array, int x, int y, Color[] colors)
    {
        Stack<Point> stack = new Stack<Point>(new Point[] { new Point() { x = x, y = y } });
        Point[] sides = new Point[] { new Point() { x = 0, y = 1 }, new Point() { x = 1, y = 1 }, new Point() { x = 1, y = 0 }, new Point() { x = 1, y = -1 }, new Point() { x = 0, y = -1 }, new Point() { x = -1, y = -1 }, new Point() { x = -1, y = 0 }, new Point() { x = -1, y = 1 } };

        Color original = GetSamplePixel(x, y);

        // The region gets the first palette entry near the seed colour, or colors.Length when none
        // matches.
        int index = 0;
        for (; index < colors.Length; index++)
        {
            if (NearEquals(colors[index], original)) break;
        }


        ColorResult ret = new ColorResult();
        ret.colorIndex = index;
        ret.count = 0;

        while (stack.Count > 0)
        {
            Point p = stack.Pop();

            Color c = GetSamplePixel(p.x, p.y);
            if (NearEquals(c, original))
            {
                array.map[p.x + p.y * array.width] = index;
                ret.count++;

                foreach (Point side in sides)
                {
                    Point n = side + p;
                    if (!(n.x < 0 || array.width <= n.x || n.y < 0 || array.map.Length / array.width <= n.y))
                    {
                        int ni = n.x + n.y * array.width;
                        if (array.map[ni] == -1)
                        {
                            stack.Push(n);
                            // Marking on push keeps a pixel from being pushed twice.
                            array.map[ni] = -2;
                        }
                    }
                }
            }
        }

        // Pixels pushed but not matching the seed are returned to unvisited, so a later fill can
        // start there.
        for (int i = 0; i < array.map.Length; i++)
        {
            if (array.map[i] == -2) array.map[i] = -1;
        }

        return ret;
    }
    /// <summary>
    /// Near-equal means each of R, G and B differs by under 0.05; alpha is ignored. For example,
    /// 0.50 and 0.54 match, but 0.50 and 0.56 do not.
    /// </summary>
    static bool NearEquals(Color a, Color b)
    {
        return (Mathf.Abs(a.r - b.r) < 0.05f && Mathf.Abs(a.g - b.g) < 0.05f && Mathf.Abs(a.b - b.b) < 0.05f);
    }
    /// <summary>
    /// Returns pixel counts per palette entry, divided by the pixelation divisor squared. The
    /// temporary Texture2D is destroyed before returning.
    /// </summary>
    public int[] CountColorAreas(Color[] colors)
    {
        int col = colors.Length;

        int div = (int)pixelation;

        int[] pixels = new int[col];
        Texture2D texture2D = new Texture2D(source.width, source.height);
        var tmp = RenderTexture.active;
        // The source is copied to a render texture, which is made active so its pixels can be read.
        RenderTexture copy = RenderTexture.GetTemporary(source.width, source.height, 24);
        Graphics.Blit(source, copy);
        RenderTexture.active = copy;
        texture2D.ReadPixels(new Rect(0, 0, texture2D.width, texture2D.height), 0, 0);
        texture2D.Apply();

        RenderTexture.active = tmp;
        RenderTexture.ReleaseTemporary(copy);

        for (int i = 0; i < texture2D.height; i++)
        {
            for (int j = 0; j < texture2D.width; j++)
            {
                Color c = texture2D.GetPixel(j, i);
                int idx;

                Color r = colorRound(colors, c, out idx);

                pixels[idx]++;
            }
        }
        for (int i = 0; i < col; i++)
        {
            pixels[i] /= div * div;
        }

        Object.Destroy(texture2D);
        return pixels;
    }
    /// <summary>
    /// Makes a point-filtered target smaller by the factor on each side: a 512x512 source at High
    /// (8) gives 64x64.
    /// </summary>
    static RenderTexture CreateLowresTexture(Texture source, PixelationFactor pixelation)
    {
        int div = (int)pixelation;

        RenderTexture rt = new RenderTexture(source.width / div, source.height / div, 24, RenderTextureFormat.ARGB32);
        rt.filterMode = FilterMode.Point;
        rt.autoGenerateMips = false;
        rt.antiAliasing = 1;
        rt.anisoLevel = 1;
        rt.wrapMode = TextureWrapMode.Clamp;
        rt.mipMapBias = 0;

        if (!rt.IsCreated()) rt.Create();

        return rt;
    }
    /// <summary>
    /// Indices outside 0 to 4, negatives included, fall back to "White".
    /// </summary>
    string ColorName(int idx)
    {
        switch (idx)
        {
            case 0: return "White";
            case 1: return "Black";
            case 2: return "Red";
            case 3: return "Green";
            case 4: return "Blue";
            default: return "White";
        }
    }
    /// <summary>
    /// Picks the palette entry with the smallest Euclidean RGB distance, ignoring alpha. Because of
    /// the strict comparison, ties keep the earlier entry. For example, (0.6, 0, 0) is about 1.47
    /// from white and 0.4 from red (1, 0, 0), so red wins.
    /// </summary>
    Color colorRound(Color[] colors, Color c, out int idx)
    {
        float d = 99999f;
        Color r = colors[0];

        idx = 0;

        for (int i = 0; i < colors.Length; i++)
        {
            Color c1 = colors[i];

            // measure distance
            float distR = c.r - c1.r;
            float distG = c.g - c1.g;
            float distB = c.b - c1.b;
            float distance = Mathf.Sqrt(distR * distR + distG * distG + distB * distB);
            if (distance < d)
            {
                r = c1;
                d = distance;
                idx = i;
            }
        }

        return r;
    }
}
