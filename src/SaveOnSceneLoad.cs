/*
 * On scene start outside endless mode, restores the player from the save once if flagged, then
 * saves the game.
 */
using UnityEngine;

public class SaveOnSceneLoad : MonoBehaviour
{
    private void Start() {
        if (MonoSingleton<Player>.Instance.IsEndlessMode) return;
                
        if (MonoSingleton<Player>.Instance.ShouldInitializeFromSave) {
            MonoSingleton<Player>.Instance.InitializeFromSave();
            // Clearing the flag keeps later scene loads from restoring again.
            MonoSingleton<Player>.Instance.ShouldInitializeFromSave = false;
        }

        MonoSingleton<Player>.Instance.SaveGame();
    }


    private void Update()
    {
        
    }
}
