/*
 * Lets the player build a display name from a random first and last name and submit it to PlayFab.
 * Each time the menu is enabled, it shows the menu panel, splits SaveData.playerDisplayName into
 * cached parts, and puts the first two parts in the text fields. The refresh methods replace one
 * part with a random name from DisplayNameProvider. Submitting switches to the status panel and
 * sends the request. On success it stores the returned name and invokes
 * onReturnToAccountMenuAfterDelay after 3 seconds. On error it shows a message and returns to the
 * menu after 2 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class DisplayNameMenu : MonoBehaviour
{
    // main menu
    [SerializeField] private GameObject menuContent;

    // status menu
    [SerializeField] private GameObject statusContent;

    // content
    [SerializeField] private String cachedFirstName;
    [SerializeField] private String cachedLastName;
    [SerializeField] private String cachedDisplayNameNumber;

    [SerializeField] private TextMeshProUGUI firstFieldText;
    [SerializeField] private TextMeshProUGUI secondFieldText;

    // status
    [SerializeField] private TextMeshProUGUI statusText;

    // delegate
    [SerializeField] private UnityEvent onReturnToAccountMenuAfterDelay;


    void OnEnable()
    {
        ResetMenu();
        GetAndCacheCurrentDisplayName();
        UpdateFieldContents();
    }
    
    private void ResetMenu()
    {
        menuContent.SetActive(true);
        statusContent.SetActive(false);
    }

    // updates the "first" and "second" name to the players current display name
    string GetAndCacheCurrentDisplayName()
    {
        string currentDisplayName = SaveData.playerDisplayName;
        // Splits before every capital letter and before '#', but never at position 0:
        // "SunnyMeadow#1234" gives "Sunny", "Meadow", "#1234". A part with an inner capital splits
        // further, and pieces after the third are ignored.
        String[] displayNames = Regex.Split(currentDisplayName, @"(?<!^)(?=[A-Z]|#)");

        if (displayNames[0] != null) cachedFirstName = displayNames[0];
        // A part missing from the split leaves the cached field unchanged, so it keeps its
        // serialized value or the value from an earlier visit.
        if (displayNames.Length > 1 && displayNames[1] != null) cachedLastName = displayNames[1];
        // The third piece starts with '#'.
        if (displayNames.Length > 2 && displayNames[2] != null) cachedDisplayNameNumber = displayNames[2];

        return currentDisplayName;
    }

    public void RefreshFirstField()
    {
        String firstName = DisplayNameProvider.GetRandomFirstName();
        cachedFirstName = firstName;
        UpdateFieldContents();
    }

    public void RefreshSecondField()
    {
        String lastName = DisplayNameProvider.GetRandomLastName();
        cachedLastName = lastName;
        UpdateFieldContents();
    }


    public void UpdateFieldContents()
    {
        // set the visual content for the callbacks
        firstFieldText.text = cachedFirstName;
        secondFieldText.text = cachedLastName;
    }

    public void OnUpdatePreseed()
    {
        // Public entry for the update action; it only forwards to UpdateDisplayName.
        UpdateDisplayName();
    }

    private void UpdateDisplayName()
    {
        // The status panel replaces the menu before the request starts and stays up until the
        // success or error callback changes it.
        DisplayHoldOnStatus();

        UpdateUserTitleDisplayNameRequest request = new UpdateUserTitleDisplayNameRequest()
        {
            DisplayName = cachedFirstName + cachedLastName + "#"
        };

        PlayfabUtils.UpdateUserDisplayName(request, result => OnUpdateUserDisplayNameSuccess(result),
            error => OnUpdateUserDisplayNameError(error), PlayfabUtils.PlayfabErrorResponseType.OpenModal);
    }

    private void OnUpdateUserDisplayNameSuccess(UpdateUserTitleDisplayNameResult result)
    {
        Debug.Log("success | new name: " + result.DisplayName);

        // Stores the name PlayFab returned rather than the one sent, so the success text and the
        // next OnEnable split use the server's value.
        SaveData.playerDisplayName = result.DisplayName;

        DisplaySuccessStatus();
        StartCoroutine(ReturnToAccountMenuAfterDelay(3f));
    }

    private void OnUpdateUserDisplayNameError(PlayFab.PlayFabError error)
    {
        Debug.LogError("Display Name Error | " + error.ErrorMessage);
        DisplayErrorStatus();
        // The cached parts are kept, so the menu shows the same choice when it returns.
        StartCoroutine(ReturnToDisplayNameMenuAfterDelay(2f));
    }

    private IEnumerator ReturnToAccountMenuAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        
        // What happens after success is left to whatever is wired to this event in the inspector.
        onReturnToAccountMenuAfterDelay.Invoke();
    }

    private IEnumerator ReturnToDisplayNameMenuAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        statusContent.SetActive(false);
        menuContent.SetActive(true);
    }

    //////////////////////
    // ERROR MANAGEMENT //
    //////////////////////

    private void DisplayErrorStatus()
    {
        // Each status method hides the menu panel and shows the status panel, differing only in
        // the text.
        statusContent.SetActive(true);
        menuContent.SetActive(false);
        
        statusText.SetText("There was an error, please try again.");
    }

    private void DisplayHoldOnStatus()
    {
        statusContent.SetActive(true);
        menuContent.SetActive(false);
        
        statusText.SetText("Hold on...");
    }

    private void DisplaySuccessStatus()
    {
        statusContent.SetActive(true);
        menuContent.SetActive(false);

        // The status text puts the new name in bold TextMeshPro tags on a second line.
        statusText.SetText("Your display name has been updated to\n <b>" + SaveData.playerDisplayName + "</b>");
    }
}
