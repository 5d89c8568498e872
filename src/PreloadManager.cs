using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PreloadManager : MonoBehaviour
{
	/// <summary>
	/// Runs before the first scene loads so the window opens at its saved size.
	/// </summary>
	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	static void OnBeforeSceneLoadRuntimeMethod()
	{
		if (!Screen.fullScreen)
		{
			List<Resolution> resolutions = ResolutionSettings.pickAcceptableResList();
			// Without saved sizes the second acceptable resolution is used, or the only one.
			int fallback = Mathf.Min(1, resolutions.Count - 1);
			int width = PlayerPrefs.GetInt("Windowed_size_width", resolutions[fallback].width);
			int height = PlayerPrefs.GetInt("Windowed_size_height", resolutions[fallback].height);
			Screen.SetResolution(width, height, false, 60);
		}
	}

    // Start is called before the first frame update
    IEnumerator Start()
    {
        // Waits one frame end before loading the splash screen, after the resolution change.
        yield return new WaitForEndOfFrame();

        SceneManager.LoadScene("SplashScreen");
    }
}
