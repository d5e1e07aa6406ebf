using System;
using UnityEngine;

[Serializable]
public class SerializedEaselPainting {

	public byte[] bytes;
	public int width;
	public int height;
	public SerializedStrokeRecord strokeRecord;
	public bool hasPainting;

	/// <summary>
	/// Generates a new image and applies a stored png image as its texture
	/// </summary>
	/// <returns>A new texture containing the stored image</returns>
	public Texture2D GetTexture()
	{
		//new texture to apply the stored image to
		var texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
		// Point filtering with no anisotropy shows pixels sharply instead of blending them.
		texture.anisoLevel = 0;
		texture.filterMode = FilterMode.Point;
        
		//apply stored image data to texture
		texture.LoadImage(bytes);
		// A texture with no mipmaps. LoadImage replaces the width and height with those of the
		// stored image.
		return texture;
	}
    
}
