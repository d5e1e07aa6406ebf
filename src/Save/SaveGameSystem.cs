/*
 * Reads and writes a session record, holding money and act number, as JSON in one file under the
 * persistent data path using JsonUtility. Load falls back to an empty record when the file is
 * absent. Save creates the directory before writing.
 */
using System;
using System.IO;
using UnityEngine;
using Save;

namespace Save
{
	[Serializable]
	public class ActData
	{
		public int act;
	}

	[Serializable]
	public class PlayerData
	{
		public int money;
	}

	[Serializable]
	public class PlayerSessionData
	{
		/// <summary>
		/// The player's money, kept as plain data so that it is written and read back.
		/// </summary>
		public PlayerData economy;
		public ActData act;
	}
	
    public class PlayerSaveGame
    {
	    public static string directory => $"{Application.persistentDataPath}/save";
        public static string path => $"{directory}/sv0.sav";
	    public static PlayerSessionData Load()
	    {
		    if (File.Exists(path))
		    {
				string json = File.ReadAllText(path);
				return JsonUtility.FromJson<PlayerSessionData>(json);
			    
		    }
		    else
		    {
			    return CreateNew();
		    }
	    }

	    public static bool ValidateSave()
	    {
		    if (File.Exists(path))
		    {
			    string json = File.ReadAllText(path);
			    object save = JsonUtility.FromJson<PlayerSessionData>(json);
			    // A save counts as valid when the file exists and parsing yields a non-null record
			    // of this type.
			    return (save != null && save.GetType() == typeof(PlayerSessionData));
		    }
		    else
		    {
			    return false;
		    }
	    }

		public static PlayerSessionData CreateNew()
	    {
		    // The record's economy and act fields are left null.
		    return new PlayerSessionData();
	    }
	    
	    public static void Save(PlayerSessionData save)
	    {
			// CreateDirectory does nothing when the directory already exists, so it is safe to
			// call on every save.
			Directory.CreateDirectory(directory);
		    string json = JsonUtility.ToJson(save);
		    File.WriteAllText(path, json);
	    }
    }
}
