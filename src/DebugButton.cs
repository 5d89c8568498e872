using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

public class DebugButton : MonoBehaviour
{
    public void DebugButtonPressed()
    {
        // DebugManager.back reads these statics, so they must be set before DebugScene loads.
        DebugManager.backLoaderSettings_nextScenes = new string[] { "HomeExterior" };
        DebugManager.backLoaderSettings_backgroundAndSpotArtOption = LoaderPreset.LAUNCHER; //so when the loader loads back to home exterior, it uses the launcher preset
        DebugManager.backLoaderSettings_loaderFunctions = new List<LoaderStep>() { new LoaderStep(LoaderManager.getUserInventory) };
        SceneManager.LoadScene("DebugScene");
    }

}
