/*
 * Holds the signed-in player's account, inventory, decoration and tutorial state in static fields
 * shared across scenes, with no instance state. ClearSaveData puts each field back to its empty or
 * starting value. getCurrentExpansionFixStatus maps the active scene's name to the matching repair
 * flag in fixStatus, and FixStatus is the struct that holds those flags.
 */
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine.SceneManagement;

public class SaveData
{
    public static string playFabID;
    public static string playerDisplayName;
    public static string playerSessionTicket;
    public static DateTime? createdDate;

    public static int fentetiaCoins; // AKA currency

    public static List<ItemInstance> userInventory;

    public static Dictionary<string, List<string>> ownedDecorations;

    // These are static properties that don't get populated from playfab but they are used in game to get/save current player state.
    public static bool tutorialActive = true;
    /// <summary>
    /// Starts true like tutorialActive, and ClearSaveData sets both back to true.
    /// </summary>
    public static bool gardentutorialActive = true;
    public static Dictionary<string, string> equippedDecorations;

    public static TaskObjectArray currentOnboardingTaskList;
    public static string onboardingStep;
    public static int onboardingStepNumber;
    public static int gardenOnboardingStepNumber;

    // Scene First Run
    public static Dictionary<string, string> sceneFirstRunFlags;
    public static TotalPuzzleCompletionsArray puzzleCompletions;
    public static WordGamePlayfabData wordGameRemoteSaveData;

    public static FixStatus fixStatus = new FixStatus
    {
        Cottage = false,
        CottageExterior = false,
        CottageInterior = false,
        Garden = false
    };

    /* Clears any saved data
     * Should only be called after successfully logging out to make sure no data is left over on the current account */
    public static void ClearSaveData()
    {
        // After a logout the identity strings become empty rather than null.
        string emptySave = string.Empty;
        playerSessionTicket = emptySave;
        playerDisplayName = emptySave;
        playFabID = emptySave;
        createdDate = null;
        fentetiaCoins = 0;
        // The null-conditional calls empty existing collections in place, so other code holding
        // the same reference also sees them empty. Collections that were never created stay null.
        userInventory?.Clear();
        ownedDecorations?.Clear();
        equippedDecorations?.Clear();
        currentOnboardingTaskList = null;
        onboardingStep = string.Empty;
        onboardingStepNumber = 0;
        gardenOnboardingStepNumber = 0;
        tutorialActive = true;
        gardentutorialActive = true;

        // Scene First Run
        wordGameRemoteSaveData = null;
        puzzleCompletions = null;
        sceneFirstRunFlags?.Clear();
        // fixStatus is a field, so Clear changes the stored struct itself rather than a copy.
        fixStatus.Clear();
        UserProgress.Clear();
    }

    public static bool getCurrentExpansionFixStatus()
    {
        var currentScene = SceneManager.GetActiveScene();

        // Both cottage scenes read Cottage, not CottageExterior or CottageInterior, and any other
        // scene name returns false.
        switch (currentScene.name)
        {
            case "HomeExterior":
            case "HomeInterior_Art":
                return fixStatus.Cottage;
            case "SummerGarden":
                return fixStatus.Garden;
            default:
                return false;
        }
    }
}

/// <summary>
/// A value type, so assigning fixStatus to another variable copies it, and changes to that copy do
/// not reach SaveData.fixStatus.
/// </summary>
public struct FixStatus
{
    public bool Cottage;
    public bool CottageExterior;
    public bool CottageInterior;
    public bool Garden;

    public void Clear()
    {
        Cottage = false;
        CottageExterior = false;
        CottageInterior = false;
        Garden = false;
    }
}
