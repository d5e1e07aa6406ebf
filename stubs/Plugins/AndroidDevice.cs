// Stand-ins for the Android device plug-ins: the expansion-file downloader and the native dialogs.
// The expansion folder is the setting ANDROID_EXPANSION_PATH; a dialog is recorded, and the host or a
// test presses its buttons.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class GooglePlayDownloader
{
    /// <summary>How many times a download of the expansion file was started.</summary>
    public static int FetchCount { get; private set; }

    public static bool RunningOnAndroid() => Application.platform == RuntimePlatform.Android;

    /// <summary>Null when there is no external storage (the setting is absent).</summary>
    public static string GetExpansionFilePath()
    {
        string path = Environment.GetEnvironmentVariable("ANDROID_EXPANSION_PATH");
        return string.IsNullOrEmpty(path) ? null : path;
    }

    public static string GetMainOBBPath(string expansionFilePath) => Find(expansionFilePath, "main.");
    public static string GetPatchOBBPath(string expansionFilePath) => Find(expansionFilePath, "patch.");

    static string Find(string folder, string prefix) =>
        folder == null || !Directory.Exists(folder) ? null
            : Directory.GetFiles(folder, "*.obb").FirstOrDefault(f => Path.GetFileName(f).StartsWith(prefix));

    public static void FetchOBB()
    {
        FetchCount++;
        Debug.Log("Downloading the expansion file");
    }
}

namespace waqashaxhmi.AndroidNativePlugin
{
    public class Dialog
    {
        public string title, message, positive, negative;
    }

    public class AndroidNativePluginLibrary
    {
        public static AndroidNativePluginLibrary Instance { get; } = new AndroidNativePluginLibrary();

        /// <summary>Every dialog and toast shown, in order.</summary>
        public readonly List<Dialog> Dialogs = new List<Dialog>();
        public readonly List<string> Toasts = new List<string>();

        public void ShowMessage(string title, string message, string ok) =>
            Dialogs.Add(new Dialog { title = title, message = message, positive = ok });

        public void ShowConfirmationDialouge(string title, string message, string yes, string no) =>
            Dialogs.Add(new Dialog { title = title, message = message, positive = yes, negative = no });

        public void ShowToast(string message, int duration) => Toasts.Add(message);
    }

    public static class AndroidNativeController
    {
        public static Action<string> OnPositiveButtonPressEvent;
        public static Action<string> OnNegativeButtonPressEvent;

        /// <summary>The user presses the dialog's positive button.</summary>
        public static void PressPositive() => OnPositiveButtonPressEvent?.Invoke(AndroidNativePluginLibrary.Instance.Dialogs.LastOrDefault()?.positive);

        /// <summary>The user presses the dialog's negative button.</summary>
        public static void PressNegative() => OnNegativeButtonPressEvent?.Invoke(AndroidNativePluginLibrary.Instance.Dialogs.LastOrDefault()?.negative);
    }
}
