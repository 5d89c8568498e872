/*
 * Drives a loading screen that loads Addressable scenes and runs a set of PlayFab data steps at
 * the same time, finishing only when both halves are done. Load shows the canvas and plays a
 * transition, then queues every scene with activation held back. It also starts the PlayFab steps:
 * async steps are all invoked at once, and sync steps are run one after another. Every success or
 * failure callback reports to onUpdateComplete, which advances the bar and the sync chain. Update
 * polls both halves each frame. When both are done it restores the PlayFab error modal setting,
 * activates the scenes in order and dispatches onScenesLoaded and then onLoadingComplete. A pass
 * with any failed step is retried once automatically and after that through a popup. Static state
 * is shared with the static PlayFab callbacks, which reach the object through the instance
 * property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

public class LoaderManager : MonoBehaviour
{
    public LoaderCanvas loaderCanvas;
    public LoadingBar loadingBar;
    public Animator loaderTransition;
    public float transitionTime;
    /// <summary>
    /// Handles from loadScenesAsync, kept so EndLoadLevel can activate the held-back scenes in the
    /// order they were requested; cleared after activation.
    /// </summary>
    private static List<AsyncOperationHandle<SceneInstance>> sceneLoadOperations = new List<AsyncOperationHandle<SceneInstance>>();
    /// <summary>
    /// Set by any failed step during a pass and read and cleared by onPlayfabCallsComplete once
    /// every step has reported.
    /// </summary>
    private static bool playfabStepFailed = false;

    
    /// <summary>
    /// A failed step is still counted here, so a pass ends once every step has reported, whatever
    /// the outcome.
    /// </summary>
    private int completedPlayfabLoaderSteps = 0;
    private int numPlayfabLoaderSteps = 0;
    private bool playfabCallsComplete = false;

    /// <summary>
    /// Index of the next sync step. It is static and is reset to 0 only in onPlayfabCallsComplete,
    /// so each pass, retries included, restarts from the first sync step.
    /// </summary>
    private static int curLoaderSyncStep = 0;
    
    private int completedSceneLoads = 0;
    private int numSceneLoads = 0;
    private bool allScenesLoaded = false;

    /// <summary>
    /// Guards against overlapping Load calls and gates the polling in Update.
    /// </summary>
    private bool isLoading;

    /// <summary>
    /// Captured in Load before the first pass turns error modals off, so retries do not overwrite
    /// it with the disabled value.
    /// </summary>
    private bool playfabUtilsModalsSavedState = false;

    private static LoaderSettings loaderSettings;
    /// <summary>
    /// Number of consecutive failed passes; reset to 0 only after a pass with no failures.
    /// </summary>
    private static int loaderRetries = 0;

    /// <summary>
    /// Times the span from Load to the end of scene activation for the log line in EndLoadLevel.
    /// </summary>
    private static System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();

    #region singleton

    private static LoaderManager loaderManager;

    /// <summary>
    /// Lazily finds the object in the scene on first use; if none exists it logs an error and
    /// returns null.
    /// </summary>
    public static LoaderManager instance
    {
        get
        {
            if (loaderManager == null)
            {
                loaderManager = FindObjectOfType(typeof(LoaderManager)) as LoaderManager;

                if (!loaderManager)
                {
                    Debug.LogError("There needs to be one active LoaderManager script on a GameObject in your scene.");
                }
            }

            return loaderManager;
        }
    }

    #endregion

    private void Awake()
    {
        // A LoaderManager that arrives with a later scene sees two instances and destroys its own
        // GameObject, leaving the one already kept by DontDestroyOnLoad.
        if(FindObjectsOfType<LoaderManager>().Length != 1)
        {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);

        //listener for the video player to signal that the loading screen should be closed
        EventManager.instance.AddEventListener("sceneDependentLoadCompleted", (object e) =>
        {
            // With sceneDependentLoad set, closing waits for this event instead of happening at
            // the end of EndLoadLevel.
            if (loaderSettings.sceneDependentLoad)
            {
                StartCoroutine(closeLoader());
            }
        });
    }

    public void Load(LoaderSettings settings)
    {
        // A Load issued while one is running is ignored, and its settings are not kept.
        if (isLoading)
        {
            return;
        }

        loaderSettings = settings;
        
        // Each finished PlayFab step or scene adds 1/(steps + scenes) to the bar, so it starts
        // from 0 on every load.
        loadingBar.CurrentValue = 0;
        loaderCanvas.setLoaderPreset((int)settings.loaderPreset);
        loaderCanvas.Show();

        isLoading = true;

        watch.Restart();
        
        // use the names input array to load the appropriate scenes
        startSceneLoad();

        // run all loader functions appropriately 
        playfabUtilsModalsSavedState = PlayfabUtils.EnableModalWindowOnError;
        // The PlayFab steps start right away, while the scene loads first wait out the transition
        // in LoadLevel, so both halves run concurrently.
        startPlayfabLoaderSteps();
    }

    private void startPlayfabLoaderSteps()
    {
        playfabCallsComplete = false;
        completedPlayfabLoaderSteps = 0;
        numPlayfabLoaderSteps = loaderSettings.loaderFunctionsAsync.Count + loaderSettings.loaderFunctionsSync.Count;
        // Error modals are turned off during loading so failures go to the retry logic. Load saved
        // the value before the first pass, and onLoadingComplete restores it.
        PlayfabUtils.EnableModalWindowOnError = false;

        // With no steps the PlayFab half is done at once; onPlayfabCallsComplete is skipped, so
        // onPlayfabDataLoaded is not dispatched.
        if (numPlayfabLoaderSteps == 0)
        {
            playfabCallsComplete = true;
            return;
        }
        
        foreach (LoaderStep step in loaderSettings.loaderFunctionsAsync)
        {
            // The true argument marks an async step, so its completion does not advance the sync
            // chain.
            step.Invoke(true);
        }
        
        // Starts only the first sync step; each later one starts when the previous one reports
        // through onUpdateComplete(false).
        goToNextSyncLoaderStep();
    }

    private void startSceneLoad()
    {
        allScenesLoaded = false;
        completedSceneLoads = 0;
        // With no scene names this is 0, which Update immediately sees as equal to
        // completedSceneLoads.
        numSceneLoads = loaderSettings.nextScenes.Length;
        StartCoroutine(LoadLevel());
    }

    IEnumerator LoadLevel()
    {
        // The start animation plays for transitionTime before any scene load is requested.
        loaderTransition.SetTrigger("Start");
        yield return new WaitForSeconds(transitionTime);
        loadScenesAsync();
    }

    IEnumerator EndLoadLevel()
    {
        // Scenes are activated strictly in list order, each awaited before the next, so the
        // Single-mode first scene replaces the old scenes before the additive ones join it.
        foreach (AsyncOperationHandle<SceneInstance> op in sceneLoadOperations)
        {
            AsyncOperation activateOperation = op.Result.ActivateAsync();
            while (!activateOperation.isDone)
            {
                yield return null;
            }
        }

        // Emptied so the next Load starts with no leftover handles.
        sceneLoadOperations.Clear();
        EventManager.instance.DispatchEvent("onScenesLoaded", new EmptyEvent());
        watch.Stop();
        Debug.Log("<color=lime>" + "~~Loading Completed in " + watch.ElapsedMilliseconds + " milliseconds~~" + "</color>");

        // Dispatched after onScenesLoaded, once every scene is active.
        EventManager.instance.DispatchEvent("onLoadingComplete", new EmptyEvent());
        
        // Without sceneDependentLoad the loader closes here; otherwise the
        // sceneDependentLoadCompleted listener from Awake closes it.
        if (!loaderSettings.sceneDependentLoad)
        {
            StartCoroutine(closeLoader());
        }
        
    }

    IEnumerator closeLoader()
    {
        // The end animation plays for transitionTime before the settings may be cleared.
        loaderTransition.SetTrigger("End");
        yield return new WaitForSeconds(transitionTime);
        // A Load started during the closing transition keeps its settings.
        if (!isLoading)
        {
            loaderSettings = null;
        }
    }

    private void goToNextSyncLoaderStep()
    {
        // Past the last sync step, or with an empty sync list, nothing more is started.
        if (curLoaderSyncStep >= loaderSettings.loaderFunctionsSync.Count)
        {
            return;
        }
        
        LoaderStep step = loaderSettings.loaderFunctionsSync[curLoaderSyncStep];
        // The index is advanced before Invoke, so a step that reports completion inside its own
        // call already sees the next index.
        ++curLoaderSyncStep;
        step.Invoke(false);
    }

    private void onUpdateComplete(bool isAsync)
    {
        // After a successful pass numPlayfabLoaderSteps is 0, so late or extra callbacks neither
        // move the bar nor end a pass again.
        if (numPlayfabLoaderSteps == 0)
        {
            return;
        }
        
        // The bar advances for failed steps too, since onUpdateFailed routes here.
        stepLoadingBar();
        
        completedPlayfabLoaderSteps++;
        
        // The pass ends on whichever step reports last, async or sync; e.g. 2 async and 3 sync
        // steps end on the fifth report.
        if(completedPlayfabLoaderSteps == numPlayfabLoaderSteps)
        {
            onPlayfabCallsComplete();
        }
        else if(!isAsync)
        {
            // Only a sync step's report starts the next sync step; async reports just count.
            goToNextSyncLoaderStep();
        }
    }

    /// <summary>
    /// Static so the static PlayFab callbacks can reach the instance.
    /// </summary>
    private static void OnPlayfabCallFailed(bool isAsync, PlayFabError error)
    {
        instance.onUpdateFailed(isAsync);
    }

    private void onUpdateFailed(bool isAsync)
    {
        // The failure is recorded and then counted like a completion, so the pass still ends and
        // onPlayfabCallsComplete can decide whether to retry.
        playfabStepFailed = true;
        onUpdateComplete(isAsync);
    }

    // PlayFab hook to set values for EquippedDecorations, CottageOnboardingStep and FirstRunFlags from Playfab
    public static void getUserReadOnlyData(bool isAsync = false)
    {
        // The isAsync flag defaults to false and is handed to both callbacks, so the report
        // reaches the right chain in onUpdateComplete.
        GetUserDataRequest request = new GetUserDataRequest
        {
            Keys = new List<string>
            {
                "EquippedDecorations",
                "CottageOnboardingStepNumber",
                "GardenOnboardingStepNumber",
                "CottageFirstRunFlags",
                "PlayerFixStatus",
                "PuzzleCompletions",
                "WordGameSaveData",
            }
        };
        
        PlayfabUtils.GetUserReadOnlyData(request, 
            (results) => { OnGetUserReadOnlyDataSuccess(results, isAsync); },
            (error) => { OnPlayfabCallFailed(isAsync, error); },
            PlayfabUtils.PlayfabErrorResponseType.OpenModal);
    }

    /// <summary>
    /// Each key that is present is parsed into SaveData. Missing keys either fall back to a default
    /// or leave the previous SaveData value in place, and the step is reported complete at the end.
    /// </summary>
    private static void OnGetUserReadOnlyDataSuccess(GetUserDataResult results, bool isAsync)
    {
        //Equipped decorations
        Dictionary<string, string> equippedDecorations = new Dictionary<string, string>();
        // A missing key leaves an empty dictionary, which still replaces the saved decorations.
        if(results.Data.ContainsKey("EquippedDecorations"))
        {
            equippedDecorations = JSONUtils.FromJSON(results.Data["EquippedDecorations"].Value);
        }
        SaveData.equippedDecorations = equippedDecorations;
        Debug.Log("<color=green>Player Equipped Decorations Updated!</color>");


        //Onboarding completion status
        if(results.Data.ContainsKey("CottageOnboardingStepNumber"))
        {
            // tutorialActive is cleared only on an exact match with the completion step; e.g. with
            // a completion step of 5, a stored 5 turns it off, while a stored 3 leaves it
            // unchanged.
            SaveData.onboardingStepNumber = Int32.Parse(results.Data["CottageOnboardingStepNumber"].Value);
            if(CottageData.cottageOnboardingCompletionStepNumber == SaveData.onboardingStepNumber)
            {
                SaveData.tutorialActive = false;
            }
        }
        else
        {
            // No stored step means onboarding starts from step 0 with the tutorial on.
            SaveData.onboardingStepNumber = 0;
            SaveData.tutorialActive = true;
        }

        if(results.Data.ContainsKey("GardenOnboardingStepNumber"))
        {
            // Same rule as the cottage onboarding step, applied to the garden values.
            SaveData.gardenOnboardingStepNumber = Int32.Parse(results.Data["GardenOnboardingStepNumber"].Value);
            if(CottageData.gardenOnboardingCompletionStepNumber == SaveData.gardenOnboardingStepNumber)
            {
                SaveData.gardentutorialActive = false;
            }
        }
        else
        {
            SaveData.gardenOnboardingStepNumber = 0;
            SaveData.gardentutorialActive = true;
        }


        //First run flags for scene specific tutorials (i.e. the puzzle overview)
        Dictionary<string, string> firstRunFlags = new Dictionary<string, string>();
        if (results.Data.ContainsKey("CottageFirstRunFlags"))
        {
            // A value that JSONUtils cannot parse is replaced by an empty dictionary.
            try
            {
                firstRunFlags = JSONUtils.FromJSON(results.Data["CottageFirstRunFlags"].Value);
            }

            catch
            {
                firstRunFlags = new Dictionary<string, string>();
            }
        }
        SaveData.sceneFirstRunFlags = firstRunFlags;
        Debug.Log("<color=green>First Run Flags Updated!</color>");

        //player fix status
        if(results.Data.ContainsKey("PlayerFixStatus"))
        {
            // Only overwritten when the key exists; otherwise SaveData.fixStatus keeps its earlier
            // value, as do the puzzle and word game entries below.
            SaveData.fixStatus = JsonUtility.FromJson<FixStatus>(results.Data["PlayerFixStatus"].Value);
        }
        Debug.Log("<color=green>Player Fix Status Updated!</color>");

        //Puzzle completions
        if(results.Data.ContainsKey("PuzzleCompletions"))
        {
            SaveData.puzzleCompletions = JsonUtility.FromJson<TotalPuzzleCompletionsArray>(results.Data["PuzzleCompletions"].Value);
        }
        Debug.Log("<color=green>Puzzle Completion Status Updated!</color>");

        //Word Game Save Status
        if (results.Data.ContainsKey("WordGameSaveData"))
        {
            SaveData.wordGameRemoteSaveData = WordGamePlayFabManager.ConvertJSONStringtoPlayfabData(results.Data["WordGameSaveData"].Value);
        }

        Debug.Log("<color=green>Word Game Save Data Status Updated!</color>");
        
        // Reported once, after every key has been handled.
        instance.onUpdateComplete(isAsync);
    }


    public static void getTitleData(bool isAsync = false)
    {
        PlayfabUtils.GetTitleData(new GetTitleDataRequest(),
            results => OnGetTitleDataSuccess(isAsync, results),
            error => OnPlayfabCallFailed(isAsync, error), PlayfabUtils.PlayfabErrorResponseType.OpenModal);
    }

    private static void OnGetTitleDataSuccess(bool isAsync, GetTitleDataResult results)
    {
        CottageData.titleData = results.Data;
        PlayfabUtils.GenerateCloudscriptStreamEventFilterList();
        
        Debug.Log("<color=green>Title Data Updated!</color>");
        instance.onUpdateComplete(isAsync);
    }

    public static void getPlayerProfile(bool isAsync = false)
    {
        // Requests the display name, creation date and avatar URL for SaveData.playFabID.
        PlayfabUtils.GetPlayerProfile(new GetPlayerProfileRequest
                {
                    PlayFabId = SaveData.playFabID,
                    ProfileConstraints = new PlayerProfileViewConstraints
                    {
                        ShowDisplayName = true,
                        ShowCreated = true,
                        ShowAvatarUrl = true
                    }
                },
            results => { OnGetPlayerProfileSuccess(isAsync, results); },
            error => { OnPlayfabCallFailed(isAsync, error); },
            PlayfabUtils.PlayfabErrorResponseType.OpenModal);
    }

    private static void OnGetPlayerProfileSuccess(bool isAsync, GetPlayerProfileResult results)
    {
        SaveData.playerDisplayName = results.PlayerProfile.DisplayName;
        // Runs before the step reports complete, but any name update it sends is not awaited by
        // the loader.
        TryGenerateDisplayName();

        SaveData.createdDate = results.PlayerProfile.Created;
        Debug.Log("<color=green>Player Profile Retrieved!</color>");
        instance.onUpdateComplete(isAsync);
    }
    
    /**
     * Generate a name if the player doesn't have one, or update the PlayFab db to match Save data
     */
    private static void TryGenerateDisplayName()
    {
        // A null or empty name is replaced locally at once, then sent to PlayFab; on success the
        // local value is overwritten with the name the server returns.
        if (String.IsNullOrEmpty(SaveData.playerDisplayName))
        {
            SaveData.playerDisplayName = DisplayNameProvider.GenerateDisplayName();
            Debug.Log("generated display name: " + SaveData.playerDisplayName);
                
            PlayfabUtils.UpdateUserDisplayName(
                new UpdateUserTitleDisplayNameRequest
                {
                    DisplayName = SaveData.playerDisplayName
                },
                result => OnUpdateUserDisplayNameSuccess(result),
                null,
                PlayfabUtils.PlayfabErrorResponseType.OpenModal);
        }
        else
        {
            Debug.Log("Display Name: " + SaveData.playerDisplayName);
        }
    }

    private static void OnUpdateUserDisplayNameSuccess(UpdateUserTitleDisplayNameResult result)
    {
        Debug.Log("success | name: " + result.DisplayName);
        SaveData.playerDisplayName = result.DisplayName;
    }
    
    private static void OnUpdateUserDisplayNameError(PlayFabError error)
    {
        Debug.LogError("Display Name Error | " + error.ErrorMessage);
    }

    public static void getUserInventory(bool isAsync = false)
    {
        PlayfabUtils.GetUserInventory(new GetUserInventoryRequest(),
            results => { OnGetUserInventorySuccess(isAsync, results); },
            error => { OnPlayfabCallFailed(isAsync, error); },
            PlayfabUtils.PlayfabErrorResponseType.OpenModal);
    }

    private static void OnGetUserInventorySuccess(bool isAsync, GetUserInventoryResult results)
    {
        //Owned Decorations

        Dictionary<string, List<string>> ownedDecorations = new Dictionary<string, List<string>>();

        // Groups owned decoration ids by ItemClass, e.g. two decoration items of class "chair"
        // give ownedDecorations["chair"] = [id1, id2]. Items absent from CottageData.itemCatalog
        // are skipped, so the catalog must already be loaded for any decoration to be found.
        foreach(ItemInstance item in results.Inventory)
        {
            if(CottageData.itemCatalog.ContainsKey(item.ItemId) && CottageData.itemCatalog[item.ItemId].Tags.Contains("decoration"))
            {
                if(!ownedDecorations.ContainsKey(item.ItemClass))
                {
                    ownedDecorations.Add(item.ItemClass, new List<string>());
                }
                ownedDecorations[item.ItemClass].Add(item.ItemId);
            }
        }
        

        // Reads the balance for the currency code in CottageData.virtualCurrency from the
        // inventory result.
        SaveData.fentetiaCoins = results.VirtualCurrency[CottageData.virtualCurrency];
        SaveData.userInventory = results.Inventory;
        SaveData.ownedDecorations = ownedDecorations;
       
        Debug.Log("<color=green>User Inventory Updated!</color>");
        instance.onUpdateComplete(isAsync);
    }

    public static void getRemoteWishlist(bool isAsync = false)
    {
        GetUserDataRequest request = new GetUserDataRequest
        {
            Keys = new List<string>
            {
                "Wishlist"
            }
        };

        PlayfabUtils.GetUserData(request, result => OnGetWishlistSuccess(isAsync, result),
            error => OnPlayfabCallFailed(isAsync, error), PlayfabUtils.PlayfabErrorResponseType.OpenModal);
    }

    private static void OnGetWishlistSuccess(bool isAsync, GetUserDataResult result)
    {
        // A stored wishlist is deserialized and then trimmed by ClearAlreadyOwnedItems.
        if (result.Data.ContainsKey("Wishlist"))
        {
            WishlistManager.wishlistData = WishlistDataSerializer.Deserialize(result.Data["Wishlist"].Value);
            WishlistManager.ClearAlreadyOwnedItems();

        }
        else
        {
            Debug.Log("No Wishlist found");
            // No stored wishlist gives an empty one, so WishlistManager.wishlistData is always set
            // after this step.
            WishlistManager.wishlistData = new WishlistData();
        }
        instance.onUpdateComplete(isAsync);
    }
    
    public static void getItemCatalog(bool isAsync = false)
    {
        PlayfabUtils.GetCatalogItems(new GetCatalogItemsRequest
                {
                    CatalogVersion = CottageData.catalogVersion
                },
            results => { OnGetCatalogItemsSuccess(isAsync, results); },
            error => { OnPlayfabCallFailed(isAsync, error); },
            PlayfabUtils.PlayfabErrorResponseType.OpenModal);
    }

    private static void OnGetCatalogItemsSuccess(bool isAsync, GetCatalogItemsResult results)
    {
        // An empty catalog is logged but still processed, leaving both dictionaries empty.
        if (results.Catalog.Count == 0) 
        {
            Debug.LogError("Item Catalog is empty! Check that your CatalogVersion matches the catalog name");
        }
        Dictionary<string, CatalogItem> itemDict = new Dictionary<string, CatalogItem>();
        Dictionary<string, CatalogItem> decorationDict = new Dictionary<string, CatalogItem>();
        results.Catalog.ForEach(item => 
        {
            if(item.Tags.Contains("decoration"))
            {
                decorationDict.Add(item.ItemId, item);
            }
            
            // Every item goes into itemDict, and decorations are also in decorationDict;
            // Dictionary.Add requires each ItemId to be unique.
            itemDict.Add(item.ItemId, item);
        });
        
        CottageData.itemCatalog = itemDict;
        CottageData.decorations = decorationDict;
        Debug.Log("<color=green>Catalog Updated!</color>");
        instance.onUpdateComplete(isAsync);
    }

    private void loadScenesAsync()
    {
        // With no names nothing is queued, and the scene half counts as done because numSceneLoads
        // is 0.
        if (loaderSettings.nextScenes.Length == 0)
        {
            return;
        }
        // The first scene loads in Single mode with activation off, so it does not replace the
        // current scenes until EndLoadLevel activates it.
        var op = Addressables.LoadSceneAsync(loaderSettings.nextScenes[0], LoadSceneMode.Single, false);
        op.Completed += OnSceneLoadComplete;
        sceneLoadOperations.Add(op);

        for (var i = 1; i < loaderSettings.nextScenes.Length; i++)
        {
            // The remaining scenes load additively, also held inactive until EndLoadLevel.
            var additiveOp = Addressables.LoadSceneAsync(loaderSettings.nextScenes[i], LoadSceneMode.Additive, false);
            additiveOp.Completed += OnSceneLoadComplete;
            sceneLoadOperations.Add(additiveOp);
        }
    }

    private void onSceneLoadComplete(string scene)
    {
        Debug.Log("<color=green>" + scene + " Scene Loaded!</color>");
        stepLoadingBar();
        completedSceneLoads++;
    }

    private void OnSceneLoadComplete(AsyncOperationHandle<SceneInstance> handle)
    {
        // Only a succeeded handle is counted toward completedSceneLoads, which Update compares
        // with numSceneLoads.
        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            stepLoadingBar();
            completedSceneLoads++;
        }
    }

    private void onAllSceneLoadingComplete()
    {
        // Zeroing numSceneLoads drops the scenes from getTotalSteps, so any PlayFab steps still
        // running split the rest of the bar among themselves.
        numSceneLoads = 0;
        allScenesLoaded = true;

    }

    private void onPlayfabCallsComplete()
    {
        // Reset so the next pass, a retry or a later Load, starts from the first sync step.
        curLoaderSyncStep = 0;
        if (playfabStepFailed)
        {
            // On the first failed pass loaderRetries becomes 1 and the steps rerun after 0.1 s; a
            // second consecutive failure makes it 2 and opens the popup instead.
            ++loaderRetries;
            playfabStepFailed = false;
            if (loaderRetries < 2)
            {
                // Invoke looks the method up by name, so the string must match
                // startPlayfabLoaderSteps.
                Invoke("startPlayfabLoaderSteps", 0.1f);
            }
            else
            {
                // Try again runs another full pass; since loaderRetries stays at 2 or more, each
                // further failure reopens this popup.
                GlobalPopUpWindows.instance.modalTwoOptionPopup
                    .Reset()
                    .SetLeftButtonText("Try again")
                    .SetLeftButtonAction(startPlayfabLoaderSteps)
                    .SetRightButtonText("Quit")
                    .SetRightButtonAction(Quit)
                    .SetMessage("Sorry, an error occurred connecting to the server. Please try again or close the application.")
                    .SetMessageWidth(850)
                    .Open();
            }
        }
        else
        {
            // Zeroing the counters makes onUpdateComplete ignore stray callbacks; clearing
            // loaderRetries gives the next Load a fresh automatic retry.
            numPlayfabLoaderSteps = 0;
            completedPlayfabLoaderSteps = 0;
            playfabCallsComplete = true;
            loaderRetries = 0;
            EventManager.instance.DispatchEvent("onPlayfabDataLoaded", new EmptyEvent());
        }
    }

    private void onLoadingComplete()
    {
        reset();
        isLoading = false;
        // Restores the value captured in Load, after all retries are finished.
        PlayfabUtils.EnableModalWindowOnError = playfabUtilsModalsSavedState;
        StartCoroutine(EndLoadLevel());
    }

    private void reset()
    {
        playfabCallsComplete = false;
        allScenesLoaded = false;
    }

    private void Update()
    {
        if (isLoading)
        {
            // The scene check runs first, so both halves can be seen as done in the same frame.
            if (isSceneLoadingComplete())
            {
                onAllSceneLoadingComplete();
            }

            if (isLoadingComplete())
            {
                onLoadingComplete();
            }
        }
    }

    private bool isSceneLoadingComplete()
    {
        return (numSceneLoads == completedSceneLoads);
    }

    private bool isLoadingComplete()
    {
        return (playfabCallsComplete && allScenesLoaded);
    }

    private int getTotalSteps()
    {
        return (numPlayfabLoaderSteps + numSceneLoads);
    }

    private void stepLoadingBar()
    {
        // Each call adds an equal share, e.g. 3 PlayFab steps plus 2 scenes add 0.2 each.
        loadingBar.CurrentValue = loadingBar.CurrentValue + 1f / getTotalSteps();
    }

    private static void Quit()
    {
        // Used as the popup's Quit action.
        Application.Quit();
    }
}
