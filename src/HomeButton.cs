/*
 * Makes the Button on this object load the HomeExterior scene through LoaderManager with the
 * COTTAGE preset.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeButton : MonoBehaviour
{
    void Start()
    {
        // Requires a Button component on the same GameObject.
        gameObject.GetComponent<Button>().onClick.AddListener(onClick);
    }

    private void onClick()
    {
        LoaderSettings settings = new LoaderSettings { loaderPreset = LoaderPreset.COTTAGE, nextScenes = new string[] { "HomeExterior" } };
        LoaderManager.instance.Load(settings);
    }
}
