/*
 * Copies the coin balance from SaveData into a text field every frame. It also offers UI callbacks
 * that load a given scene with the COTTAGE loader preset, or dispatch "onCurrencyButtonPressed".
 */
using TMPro;
using UnityEngine;
using PlayFab.ClientModels;
using UnityEngine.SceneManagement;

public class GlobalUIManager : MonoBehaviour
{
    public TextMeshProUGUI fentetiaCoins;

    private void Start()
    {
        
    }

    void Update()
    {
        if (fentetiaCoins != null)
        {
            // Polling every frame keeps the text current without any event for balance changes.
            fentetiaCoins.text = SaveData.fentetiaCoins.ToString();
        }
    }

    public void Back(string scene)
    {
        LoaderSettings settings = new LoaderSettings { loaderPreset = LoaderPreset.COTTAGE, nextScenes = new string[] { scene} };
        LoaderManager.instance.Load(settings);
    }

    public void ClickCurrencyButton()
    {
        EventManager.instance.DispatchEvent("onCurrencyButtonPressed", new { });
    }

}
