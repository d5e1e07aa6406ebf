using System;
using UnityEngine;

/// <summary>
/// A notification shown once the player's fame reaches requiredFame.
/// </summary>
[Serializable]
public class Hint
{
    public float requiredFame;
    public string hintHeader;
    public string hintText;
    public float hintDuration;
    public Sprite hintImage;
}

/// <summary>
/// The hints of a scene and the factions whose best fame they follow.
/// </summary>
[Serializable]
public class FameHint
{
    public Hint[] hints;
    public AICustomerPersona.Faction[] factions;
}
