using System;
using UnityEngine;

[Serializable]
public class SerializedHistoricalPainting {
    public byte[] bytes;
    public int width;
    public int height;
    public PaintingScore score;
    /// <summary>
    /// Unknown is the first enum value, so it is what an unset actMadeIn reads as.
    /// </summary>
    public Act actMadeIn;
	public bool isLandscape;
    public int price;
    public bool wasSold;

    /// <summary>
    /// Generates a new image and applies a stored png image as its texture
    /// </summary>
    /// <returns>A new texture containing the stored image</returns>
    public Texture2D GetTexture() {
        //new texture to apply the stored image to
        var texture = new Texture2D(width, height);
        
        //apply stored image data to texture
        texture.LoadImage(bytes);
        
        // Has the same loading behavior as the texture in SerializedPainting.
        return texture;
    }

    /// <summary>
    /// The underlying values run from 0 for Unknown to 3 for Act3. Reordering these members changes
    /// the meaning of saved values.
    /// </summary>
    public enum Act {
        Unknown,
        Act1,
        Act2,
        Act3,
    } 
}
