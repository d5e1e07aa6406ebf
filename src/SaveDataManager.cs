using System.Linq;

using UnityEngine;

using Object = UnityEngine.Object;


/// <summary>
/// Only one instance is expected, reached through MonoSingleton.
/// </summary>
public class SaveDataManager : MonoSingleton<SaveDataManager> {


    /// <summary>
    /// Holds all of the loaded information from the save file
    /// </summary>
    public SaveData saveData { get; private set; }

    /// <summary>
    /// A fresh SaveData with default values exists before any save file is loaded.
    /// </summary>
    public SaveDataManager() {
        //create new save file with all default data
        saveData = new SaveData();
    }

    /// <summary>
    /// The body is empty, so this call changes nothing in saveData.
    /// </summary>
    public void Populate(Player player, PlayerEconomy playerEconomy, Painting[] paintings, string sceneName) {
    }

}
