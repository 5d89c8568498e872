/*
 * Sends a click on the Button attached to this GameObject to a loader transition into the Portal
 * scene, using the PORTAL preset; the listener is added in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class PortalButton : MonoBehaviour {
    private void Start() {
        gameObject.GetComponent<Button>().onClick.AddListener(onClick);
    }

    private void onClick() {
        LoaderManager.instance.Load(new LoaderSettings {
            loaderPreset = LoaderPreset.PORTAL,
            nextScenes = new string[] { "Portal" }
        });
    }
}
