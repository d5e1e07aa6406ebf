/*
 * Gates startup on an Android expansion (OBB) file. Start looks up the expansion and main OBB
 * paths, and asks the user to enable storage or to download missing files. OnGUI refills mainPath
 * and patchPath on each GUI pass while an expansion path exists. Update watches mainPath: if the
 * main OBB was missing at Start, it shows a one-time shutdown dialog; otherwise it loads the
 * "main" scene once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DataInitalize : MonoBehaviour
{ 
    string expPath;
    string startPath;
    string mainPath;
    string patchPath;

    /// <summary>
    /// Cleared after the first shutdown dialog, because Update runs every frame and would otherwise
    /// show it again.
    /// </summary>
    private bool canShowMessage = true;
    private bool canLoad = true;


    private void Start()
    {
        expPath = GooglePlayDownloader.GetExpansionFilePath();

        if(expPath == null)
        {
            waqashaxhmi.AndroidNativePlugin.AndroidNativePluginLibrary.Instance.ShowMessage("Warning", "Please enable storage permission.", "OK");
            GUI.Label(new Rect(10, 10, Screen.width - 10, 20), "External storage is not available!");
        }
        else
        {
            startPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        }

        // startPath stays null both when no expansion path exists and when the main OBB lookup
        // returns null, so either case offers the download dialog.
        if (startPath == null)
        {
            waqashaxhmi.AndroidNativePlugin.AndroidNativeController.OnPositiveButtonPressEvent = delegate (string message)
            {
                GooglePlayDownloader.FetchOBB();
            };

            waqashaxhmi.AndroidNativePlugin.AndroidNativeController.OnNegativeButtonPressEvent = delegate (string message)
            {
                waqashaxhmi.AndroidNativePlugin.AndroidNativePluginLibrary.Instance.ShowToast("The application has quit.", 1);
                Application.Quit();
            };


            waqashaxhmi.AndroidNativePlugin.AndroidNativePluginLibrary.Instance.ShowConfirmationDialouge("Warning", "Additional files need to be downloaded", "Okay", "Cancel");
        }



    }

    void OnGUI()
    {
        if (!GooglePlayDownloader.RunningOnAndroid())
        {

            GUI.Label(new Rect(10, 10, Screen.width - 10, 20), "Use GooglePlayDownloader only on Android device!");
            return;
        }

        if (expPath == null)
        {
            GUI.Label(new Rect(10, 10, Screen.width - 10, 20), "External storage is not available!");
        }
        else
        {
            mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);
        }


    }

    void Update()
    {
        if (mainPath != null)
        {

            if (startPath == null)
            {
                // Rebinds the positive button: from now on, pressing Okay quits instead of
                // fetching again.
                waqashaxhmi.AndroidNativePlugin.AndroidNativeController.OnPositiveButtonPressEvent = delegate (string message)
                {
                    Application.Quit();
                };

                if (canShowMessage)
                {
                    waqashaxhmi.AndroidNativePlugin.AndroidNativePluginLibrary.Instance.ShowConfirmationDialouge("Warning", "The app will now shut down to complete installation.", "Okay", null);
                    canShowMessage = false;
                }
            } else if(canLoad)
            {
                StartCoroutine(LoadMainSceneAsync());
                // Cleared so the loading coroutine starts only once.
                canLoad = false;
            }
        }

    }

    private IEnumerator LoadMainSceneAsync()
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("main");
        while (!asyncLoad.isDone)
        {
            yield return null;
        }

    }
}
