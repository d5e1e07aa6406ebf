/*
 * Clears the player's saved game when this object starts.
 */
using UnityEngine;

public class RemoveSaveOnSceneLoad : MonoBehaviour
{
    void Start()
    {
        MonoSingleton<Player>.Instance.ClearSave();
    }

    void Update()
    {
        
    }
}
