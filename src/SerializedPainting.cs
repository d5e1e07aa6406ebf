using System;
using UnityEngine;

[Serializable]
public class SerializedPainting {
    public byte[] bytes;
    public int width;
    public int height;
    public bool isLandscape;
    public int index;
    /// <summary>
    /// The score is stored together with the image so a reloaded painting keeps its result.
    /// </summary>
    public PaintingScore score;
    
    /// <summary>
    /// Generates a new image and applies a stored png image as its texture
    /// </summary>
    /// <returns>A new texture containing the stored image</returns>
    public Texture2D GetTexture() {
        //new texture to apply the stored image to
        var texture = new Texture2D(width, height);
        
        //apply stored image data to texture
        texture.LoadImage(bytes);

        // LoadImage resizes the texture to the stored image, so width and height only set its
        // starting size.
        return texture;
    }
}
