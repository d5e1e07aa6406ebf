using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Serialization;

using Object = UnityEngine.Object;

/// <summary>
/// Store the player's money and fame
/// Fame is stored for each faction.
/// </summary>
public class PlayerData : MonoBehaviour
{

    /// <summary>
    /// One observable fame value per faction; entries are added in Awake, so the dictionary is
    /// empty until then.
    /// </summary>
    [ShowInInspector]
    public readonly Dictionary<AICustomerPersona.Faction, ObservableValue<float>> fame = new Dictionary<AICustomerPersona.Faction, ObservableValue<float>>();

    [ShowInInspector]
    public readonly ObservableValue<int> money = new ObservableValue<int>();

    private void Awake() {
        // Keys 0 through 8 are each cast to a faction, so indexing fame with any faction value
        // outside that range throws KeyNotFoundException.
        for (int i = 0; i < 9; i++) fame.Add((AICustomerPersona.Faction)i, new ObservableValue<float>());
    }
}
