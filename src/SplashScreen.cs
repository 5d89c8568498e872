/*
 * Waits a set number of seconds, then loads the next scene by device type. Desktops go to
 * UpdateScene when it is in the build and to LoginScene otherwise. Handhelds go straight to
 * LoginScene, and other device types load nothing.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour
{    
    public float displayTime = 2f;

    void Start()    {
        StartCoroutine(ShowSplashScreen());    
    }    
    IEnumerator ShowSplashScreen()    {
        yield return new WaitForSeconds(displayTime);
        goToNextScene();
    }

    void goToNextScene()
    {
        if (SystemInfo.deviceType == DeviceType.Desktop)
        {
            if (DoesSceneExist("UpdateScene"))
            {
                SceneManager.LoadScene("UpdateScene");
                return;
            }
            SceneManager.LoadScene("LoginScene");
        }
        else if (SystemInfo.deviceType == DeviceType.Handheld)
        {
            SceneManager.LoadScene("LoginScene");
        }
    }

    public static bool DoesSceneExist(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
        {
            var scenePath = SceneUtility.GetScenePathByBuildIndex(i);
            var lastSlash = scenePath.LastIndexOf("/", StringComparison.Ordinal);
            // Takes the text between the last '/' and the last '.', so
            // "Assets/Scenes/UpdateScene.unity" gives "UpdateScene".
            var sceneName = scenePath.Substring(lastSlash + 1, scenePath.LastIndexOf(".", StringComparison.Ordinal) - lastSlash - 1);
            // The ignoreCase argument is true, so "updatescene" also matches.
            if (string.Compare(name, sceneName, true) == 0)
            {
                return true;
            }
        }
        return false;
    }
}
