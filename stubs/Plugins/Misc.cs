// Stand-ins for small engine plug-ins: the gallery screenshot writer, the graphics options panel and
// the Lua remote debugger.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>Writes an image into the device gallery, here a folder under persistentDataPath.</summary>
public static class ScreenshotManager
{
    public static string GalleryPath => Path.Combine(Application.persistentDataPath, "Gallery");

    public static void SaveImage(Texture2D texture, string fileName, string albumName, string fileType)
    {
        string folder = Path.Combine(GalleryPath, albumName);
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, fileName + "." + fileType), texture.EncodeToPNG());
    }
}

/// <summary>The graphics options panel; the engine's quality settings are not modelled, so applying them changes nothing.</summary>
public class bl_UMGOptions : MonoBehaviour
{
    public void Apply() => Debug.Log("Graphics options applied");
}

namespace MoonSharp.RemoteDebugger
{
    /// <summary>Keeps the scripts attached for debugging and names the page it would serve on this machine.</summary>
    public class RemoteDebuggerService
    {
        public readonly List<string> Attached = new List<string>();
        public string HttpUrlStringLocalHost => "http://localhost:2705/";

        public void Attach(MoonSharp.Interpreter.Script script, string name, bool freeRunAfterAttach = false) => Attached.Add(name);
    }
}
