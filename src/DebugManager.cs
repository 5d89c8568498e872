/*
 * Runs a debug screen where the destructive actions, clearing PlayerPrefs and resetting the
 * PlayFab account, first store a callback and show a confirmation modal. The Yes handler runs that
 * callback and then hides the modal. The other buttons act at once: they grant currency through a
 * cloud script, write a test player event, or reload the item catalog with the version typed into
 * the input field. The static back-loader fields are filled in before this scene loads, as
 * DebugButton does, and back() hands them to the loader manager to return there.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions.Must;
using System;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using PlayFab.ClientModels;

public class DebugManager : MonoBehaviour
{
    public GameObject confirmModal;
    public InputField catalogVersionInput;
    Text confirmModalText;
    Action onConfirmFunction;

    public static LoaderPreset backLoaderSettings_backgroundAndSpotArtOption;
    public static string[] backLoaderSettings_nextScenes;
    /// <summary>
    /// Starts as an empty list so back() passes a non-null step list even when nothing assigned one
    /// before this scene loaded.
    /// </summary>
    public static List<LoaderStep> backLoaderSettings_loaderFunctions = new List<LoaderStep>();

    void Start()
    {
        // Looked up once here because deletePlayerPrefs and resetPlayfabAccount write their
        // prompts into this Text.
        confirmModalText = confirmModal.GetComponentInChildren<Text>();
        confirmModal.SetActive(false);
        catalogVersionInput.text = CottageData.catalogVersion;
    }

    public void deletePlayerPrefs()
    {
        confirmModalText.text = "Are you sure you want to delete your PlayerPrefs?\n You will be returned to the login screen";

        onConfirmFunction = () => { 
            PlayerPrefs.DeleteAll(); 
            SceneManager.LoadScene("LoginScene"); 
        };

        confirmModal.SetActive(true);
    }

    public void resetPlayfabAccount()
    {
        confirmModalText.text = "Are you sure you want to reset your Playfab account?\n You will be returned to the login screen";

        onConfirmFunction = () => 
        {
            PlayfabUtils.ExecuteCloudScript(new ExecuteCloudScriptRequest() { FunctionName = "resetPlayfabAccount" }, delegate (ExecuteCloudScriptResult result) { SceneManager.LoadScene("LoginScene"); });
        };

        confirmModal.SetActive(true);
    }

    public void grantVirtualCurrency()
    {
        PlayfabUtils.ExecuteCloudScript(new ExecuteCloudScriptRequest() { FunctionName = "grantPlayerCurrency", FunctionParameter = new { CurrencyName = CottageData.virtualCurrency, Amount = 99999 } });
    }

    public void customEventTest()
    {
        var request = new WriteClientPlayerEventRequest();
        request.Body = new Dictionary<string, object>() { { "Score", 100} };
        request.EventName = "gameComplete";

        PlayfabUtils.WritePlayerEvent(request, delegate (WriteEventResponse result) { Debug.Log("I fired a custom event"); });
    }

    public void updateCatalog()
    {
        CottageData.catalogVersion = catalogVersionInput.text;
        LoaderManager.getItemCatalog();
    }

    public void onConfirmDialogYes()
    {
        // Runs the action stored by the most recent delete or reset request, so a later request
        // replaces an earlier one that was never confirmed.
        onConfirmFunction();
        confirmModal.SetActive(false);
    }

    public void onConfirmDialogNo()
    {
        confirmModal.SetActive(false);
    }

    public void back()
    {
        LoaderSettings loaderSettings = new LoaderSettings
        {
            loaderPreset = backLoaderSettings_backgroundAndSpotArtOption,
            nextScenes = backLoaderSettings_nextScenes,
            loaderFunctionsAsync = backLoaderSettings_loaderFunctions
        };
        LoaderManager.instance.Load(loaderSettings);  
    }

    public void quit()
    {
        Application.Quit();
    }
}
