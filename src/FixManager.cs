/*
 * Runs fix mode for a scene. Fix mode is a toggle that shows a button for every fixable decoration
 * the player does not own yet, and it completes the scene's fix progress once all of them are
 * owned. A decoration counts as fixed when its catalog item class is in SaveData.ownedDecorations
 * and that class's entry contains its id. Start hooks the animation events, hides the buttons, and
 * applies the clean state for decorations already fixed. The button-press listener is only added
 * after "onLoadingComplete". When a fix animation ends, either the remaining buttons show again
 * or, with none left, the fix status goes to a PlayFab cloud script and the returned starter
 * bundle is equipped.
 */
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = System.Object;

public class FixManager : MonoBehaviour
{
    public List<FixDialogButton> fixButtons;
    public FixDialog fixDialog;
    public Sprite fixModeButtonOn;
    public Sprite fixModeButtonOff;
    public Canvas UIOverlay;


    private bool fixMode;
    private GameObject fixModeButton;

    /// <summary>
    /// Filled from the cloud script's FunctionResult JSON by field name; the cottage path reads the
    /// first id and the garden path reads the second.
    /// </summary>
    struct FixGraduationCloudscriptResult
    {
        public string fixGraduationStarterBundleID;
        public string gardenFixGraduationStarterBundleID;
    }

    void Start()
    {
        EventManager.instance.AddEventListener("onLoadingComplete", init);
        EventManager.instance.AddEventListener("onFixAnimationStart", onFixAnimationStart);
        EventManager.instance.AddEventListener("onFixAnimationComplete", onFixAnimationComplete);

        // Buttons stay hidden until fix mode is enabled.
        hideFixButtons();

        foreach (FixDialogButton fixButton in fixButtons)
        {
            if (isDecorationFixed(fixButton.fixedDecorationId))
            {
                fixButton.cleanupHelper.isClean = true;
                fixButton.cleanupHelper.ApplyCurrentState();
                Destroy(fixButton.cleanupHelper.gameObject);
            }
        }
    }

    private void ForceFixModeInGarden()
    {
        if (SceneManager.GetActiveScene().name.Equals("SummerGarden"))
        {
            EnableFixMode();
        }
    }

    private void init(Object e)
    {
        // Registered only after loading completes, so presses before that are not handled.
        EventManager.instance.AddEventListener("fixModeButtonPressed", FixModeButtonPressed);
    }

    private void OnDestroy()
    {
        // All four are removed even if some were never added; removing a missing listener leaves
        // the dictionary unchanged.
        EventManager.instance.RemoveEventListener("onLoadingComplete", init);
        EventManager.instance.RemoveEventListener("onFixAnimationStart", onFixAnimationStart);
        EventManager.instance.RemoveEventListener("onFixAnimationComplete", onFixAnimationComplete);
        EventManager.instance.RemoveEventListener("fixModeButtonPressed", FixModeButtonPressed);
    }

    private void FixModeButtonPressed(Object eventData)
    {
        // Toggling is ignored once nothing is left to fix or while onboarding runs in this scene.
        if (AllFixableObjectsFixed()) { return; }
        if (AreWeInAnOnboardingSituation()) { return; }
        
        // The payload has to be a FixButtonPressedEventData; any other type throws here.
        FixButtonPressedEventData buttonData = (FixButtonPressedEventData)eventData;

        // Kept so the enable and disable methods can swap this button's sprite.
        fixModeButton = buttonData.fixButton.gameObject;
        
        onFixModeButtonClicked();
    }

    public bool AllFixableObjectsFixed()
    {
        foreach (FixDialogButton fixButton in fixButtons)
        {
            if (fixButton != null)
            {
                bool isFixed = false;
                // A lookup that throws is logged and its button is skipped, so that button counts
                // as fixed. Null buttons are skipped the same way, and an empty list gives true.
                try
                {
                    isFixed = isDecorationFixed(fixButton.fixedDecorationId);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    continue;
                }
                
                if (isFixed == false)
                {
                    return false;
                }
            }
        }

        return true;
    }

    public bool isDecorationFixed(string fixedDecorationId)
    {
        // An id missing from the catalog counts as not fixed.
        if (!CottageData.itemCatalog.ContainsKey(fixedDecorationId))
        {
            return false;
        }
        string itemClass = CottageData.itemCatalog[fixedDecorationId].ItemClass;
        if (SaveData.ownedDecorations.ContainsKey(itemClass) && SaveData.ownedDecorations[itemClass].IndexOf(fixedDecorationId) != -1)
        {
            return true;
        }
        return false;
    }

    private void showFixButtons()
    {
        foreach (FixDialogButton fixButton in fixButtons)
        {
            if (fixButton != null)
            {
                // Buttons for decorations already owned are turned off, so only unfixed items
                // show.
                if (!isDecorationFixed(fixButton.fixedDecorationId))
                {
                    fixButton.gameObject.SetActive(true);
                }
                else
                {
                    fixButton.gameObject.SetActive(false);
                }
            }
        }
    }

    private void hideFixButtons()
    {
        foreach (FixDialogButton fixButton in fixButtons)
        {
            if (fixButton != null)
            {
                fixButton.gameObject.SetActive(false);
            }
        }
    }

    private void hideOverlay()
    {
        UIOverlay.gameObject.SetActive(false);
    }

    private void showOverlay()
    {
        UIOverlay.gameObject.SetActive(true);
    }

    public void onFixModeButtonClicked()
    {
        if (fixMode)
        {
            DisableFixMode();
        }
        else
        {
            EnableFixMode();
        }
    }

    public void DisableFixMode()
    {
        // Shows the off sprite on the stored button's first child.
        HelperMethods.GetChildren(fixModeButton)[0].GetComponent<Image>().sprite = fixModeButtonOff;
        hideFixButtons();
        fixDialog.gameObject.SetActive(false);
        fixMode = false;
        // Sends true here, while EnableFixMode sends false, so scene navigation is on only outside
        // fix mode.
        EventManager.instance.DispatchEvent("setSceneNavigation", new SceneNavEnableEvent(this, true));
    }

    public void EnableFixMode()
    {
        if (fixModeButton != null)
        {
            List<GameObject> children = HelperMethods.GetChildren(fixModeButton);
            if (children != null)
            {
                // Shows the on sprite on the first child. The null checks let fix mode start with
                // no button stored.
                children[0].GetComponent<Image>().sprite = fixModeButtonOn;
            }
        }

        showFixButtons();
        fixMode = true;
        EventManager.instance.DispatchEvent("setSceneNavigation", new SceneNavEnableEvent(this, false));
    }

    private void fixModeComplete()
    {
        Scene currentScene = SceneManager.GetActiveScene();

        // Only these two scene names set a part flag; in other scenes only the combined check
        // below runs.
        switch (currentScene.name)
        {
            case "HomeExterior":
                SaveData.fixStatus.CottageExterior = true;
                break;
            case "HomeInterior_Art":
                SaveData.fixStatus.CottageInterior = true;
                break;
        }

        // Example: the exterior was fixed earlier and the interior now, so both flags are true and
        // Cottage becomes true and is sent as isComplete.
        if (SaveData.fixStatus.CottageExterior && SaveData.fixStatus.CottageInterior)
        {
            SaveData.fixStatus.Cottage = true;
        }

        ExecuteCloudScriptRequest fixStatusRequest = new ExecuteCloudScriptRequest
        {
            FunctionName = "setFixStatus",
            FunctionParameter = new
            {
                fixStatus = JsonUtility.ToJson(SaveData.fixStatus),
                isComplete = SaveData.fixStatus.Cottage
            }
        };

        PlayfabUtils.ExecuteCloudScript(fixStatusRequest, result => { 
            PlayfabUtils.DisplayCloudscriptErrorLogs(result.Logs);
            // The reward path runs only when the whole cottage is done; a single finished part
            // only saves its status.
            if (SaveData.fixStatus.Cottage)
            {
                // FunctionResult is turned into a string and parsed, so the script must return an
                // object with the id fields named as in the struct.
                FixGraduationCloudscriptResult cloudScriptResult = JsonUtility.FromJson<FixGraduationCloudscriptResult>(result.FunctionResult.ToString());

                var fixGraduationItemIds = CottageData.itemCatalog[cloudScriptResult.fixGraduationStarterBundleID].Bundle.BundledItems;
                foreach (string itemId in fixGraduationItemIds)
                {
                    CatalogItem storeCatalogItem = CottageData.itemCatalog[itemId];
                    // Each bundled item becomes the equipped item of its class, and a later item
                    // of the same class overwrites an earlier one.
                    if (!SaveData.equippedDecorations.ContainsKey(storeCatalogItem.ItemClass))
                    {
                        SaveData.equippedDecorations.Add(storeCatalogItem.ItemClass, storeCatalogItem.ItemId);
                    }
                    else
                    {
                        SaveData.equippedDecorations[storeCatalogItem.ItemClass] = storeCatalogItem.ItemId;
                    }

                }
                // The inventory request is asynchronous, so the save and the "fixModeComplete"
                // dispatch below run without waiting for it.
                PlayfabUtils.GetUserInventory(new GetUserInventoryRequest(),
                    results =>
                    {
                        SaveData.userInventory = results.Inventory;
                        // The catalog display is only refreshed when a Catalog exists in the
                        // scene.
                        Catalog activeCatalog = UnityEngine.Object.FindObjectOfType<Catalog>();
                        if (activeCatalog != null)
                        {
                            activeCatalog.RefreshCatalogDisplaysAccordingToInventory();
                        }
                    },
                    null,
                    PlayfabUtils.PlayfabErrorResponseType.OpenModal);

                PlayfabUtils.saveEquippedDecorations();
                EventManager.instance.DispatchEvent("fixModeComplete", new { });
            }
        }, error => {
            Debug.Log(error.GenerateErrorReport());
        }, PlayfabUtils.PlayfabErrorResponseType.OpenModal);
    }

    private void gardenFixModeComplete()
    {
        // The garden has a single part, so finishing it always counts as complete and the garden
        // bundle is always read.
        SaveData.fixStatus.Garden = true;
        
        ExecuteCloudScriptRequest fixStatusRequest = new ExecuteCloudScriptRequest
        {
            FunctionName = "setFixStatus",
            FunctionParameter = new
            {
                fixStatus = JsonUtility.ToJson(SaveData.fixStatus),
                isComplete = SaveData.fixStatus.Garden
            }
        };

        PlayfabUtils.ExecuteCloudScript(fixStatusRequest, result =>
        {
            PlayfabUtils.DisplayCloudscriptErrorLogs(result.Logs);
            
            FixGraduationCloudscriptResult cloudScriptResult = JsonUtility.FromJson<FixGraduationCloudscriptResult>(result.FunctionResult.ToString());

            var fixGraduationItemIds = CottageData.itemCatalog[cloudScriptResult.gardenFixGraduationStarterBundleID].Bundle.BundledItems;
            foreach (string itemId in fixGraduationItemIds)
            {
                CatalogItem storeCatalogItem = CottageData.itemCatalog[itemId];
                if (!SaveData.equippedDecorations.ContainsKey(storeCatalogItem.ItemClass))
                {
                    SaveData.equippedDecorations.Add(storeCatalogItem.ItemClass, storeCatalogItem.ItemId);
                }
                else
                {
                    SaveData.equippedDecorations[storeCatalogItem.ItemClass] = storeCatalogItem.ItemId;
                }
            }

            PlayfabUtils.GetUserInventory(new GetUserInventoryRequest(),
                results =>
                {
                    SaveData.userInventory = results.Inventory;
                    Catalog activeCatalog = UnityEngine.Object.FindObjectOfType<Catalog>();
                    if (activeCatalog != null)
                    {
                        activeCatalog.RefreshCatalogDisplaysAccordingToInventory();
                    }
                },
                null,
                PlayfabUtils.PlayfabErrorResponseType.OpenModal);

            PlayfabUtils.saveEquippedDecorations();
            EventManager.instance.DispatchEvent("fixModeComplete", new { });

        }, error =>
        {
            
        }, PlayfabUtils.PlayfabErrorResponseType.OpenModal);
    }

    private void onFixAnimationStart(Object e)
    {
        // Buttons stay hidden behind the overlay while the animation plays.
        showOverlay();
        hideFixButtons();
    }

    private void onFixAnimationComplete(Object e)
    {
        hideOverlay();
        
        // During onboarding the overlay closes, but buttons are not shown again and completion is
        // not checked.
        if (AreWeInAnOnboardingSituation()) { return; }

        if (AllFixableObjectsFixed())
        {
            if (SceneManager.GetActiveScene().name == "SummerGarden")
            {
                gardenFixModeComplete();
            }
            else
            {
                fixModeComplete();
            }
            // Fix mode closes right after the cloud script call is sent, without waiting for its
            // result.
            DisableFixMode();
        }
        else
        {
            showFixButtons();
        }
    }

    private bool AreWeInAnOnboardingSituation()
    {
        // Onboarding counts as running when the step number differs from the completion step for
        // the scene group in use: cottage scenes use the cottage step and the garden scene uses
        // the garden step.
        if (SaveData.onboardingStepNumber != CottageData.cottageOnboardingCompletionStepNumber && (SceneManager.GetActiveScene().name == "HomeExterior" || SceneManager.GetActiveScene().name == "HomeInterior_Art"))
        {
            return true;
        }
        
        if (SaveData.gardenOnboardingStepNumber != CottageData.gardenOnboardingCompletionStepNumber && SceneManager.GetActiveScene().name == "SummerGarden")
        {
            return true;
        }
        return false;
    }
}
