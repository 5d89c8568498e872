/*
 * Hides the catalog button while the expansion fix status is false, then shows it when the
 * "fixModeComplete" event fires.
 */
using UnityEngine;

public class CatalogButton : MonoBehaviour
{
    private void Start()
    {
        // Hide the expansion button until the we're done with the fixing process!
        if(SaveData.getCurrentExpansionFixStatus() == false)
        {
            gameObject.SetActive(false);
            EventManager.instance.AddEventListener("fixModeComplete", showButton);
        }
    }

    /// <summary>
    /// Unsubscribes after the first show; OnDestroy unsubscribes as well for the case where the
    /// event never fired.
    /// </summary>
    private void showButton(object e)
    {
        gameObject.SetActive(true);

        EventManager.instance.RemoveEventListener("fixModeComplete", showButton);
    }

    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener("fixModeComplete", showButton);
    }
}
