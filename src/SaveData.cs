using System;
using UnityEngine;

[Serializable]
public class SaveData {
	
	/// <summary>
	/// Auto-properties like these are not written by Unity's JsonUtility, which only serializes
	/// fields.
	/// </summary>
	public SingleFireNotification[] Hints { get; set; }

	/// <summary>
	/// Whether the player has met the criteria to continue.
	/// </summary>
	public bool CanContinue { get; set; } = false;
	
	/// <summary>
	/// The current balance of the player
	/// </summary>
	public int money { get; set; } = 0;
	
	/// <summary>
	/// The fame the player has accrued with each faction.
	/// Works with <see cref="AICustomerPersona.Faction"/> as the indexing key.
	/// </summary>
	public float[] fame { get; set; }

	/// <summary>
	/// The name of the active unity scene.
	/// </summary>
	public string sceneName { get; set; }

	/// <summary>
	/// The painting data from the easel.
	/// This is null at the start of the game save.
	/// </summary>
	public SerializedEaselPainting easelPainting { get; set; } = null;
	
	/// <summary>
	/// Data about the paintings the player saved in the main scenes.
	/// This is null at the start of the game save.
	/// </summary>
	public SerializedPainting[] scenePaintings { get; set; } = null;

	/// <summary>
	/// Data about the player's past paintings.
	/// </summary>
	public SerializedHistoricalPainting[] historicalPaintings { get; set; }
	
	/// <summary>
	/// Whether the player should be able to access the spray tool from the
	/// choice wall.
	/// </summary>
	public bool sprayToolUnlocked { get; set; } = false;
	
	/// <summary>
	/// Whether the player should be able to access the lazy tool from the
	/// choice wall.
	/// </summary>
	public bool lazyToolUnlocked { get; set; } = false;
}
