using System;

/// <summary>
/// A lightweight version of Vector3 that the binary save can write.
/// </summary>
[Serializable]
public class SerializedVector {
	public float x;
	public float y;
	public float z;
}
