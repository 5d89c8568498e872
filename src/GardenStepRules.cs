/*
 * Runs the garden onboarding, which keeps its own progress in SaveData.gardenOnboardingStepNumber
 * and gardentutorialActive. Every ApplySpecialStepRule call first stores the incoming step. The
 * switch then either skips ahead with NextStep when the decoration that step repairs is already
 * owned, or performs that step's repair, text update or UI change. The table and frontage repairs
 * finish through handlers on "onFixAnimationComplete", which advance the manager and the PlayFab
 * garden step. The frontage step compares the player's coins with the catalog price and, when
 * short, points the player back to the game glows instead.
 */
using UnityEngine;
using PlayFab.ClientModels;
using TMPro;


public class GardenStepRules : StepRules
{
    [Header("References for special Rules")]
    public ExpandUI exteriorExpandUI;
    public CombinedOnboardingManager gardenOnboardingManager;

    public FixDialogButton TableFixButton;
    public FixDialogButton GardenFrontageFixButton;
    public onboarding_Glow WordGameGlow;
    public onboarding_Glow PuzzleGlow;
    public onboarding_Glow SpiderGlow;
    public SceneNavCollider WordGameSceneNav;
    public SceneNavCollider PuzzleSceneNav;
    public SceneNavCollider SpiderSceneNav;
    public string FirstRunFlag;
    public TMP_Text FirstRunPanelCurrencyUI;
    public GameObject FirstRunPanelUIText;

    public GameObject NotEnoughFundsModal;
    public TMP_Text GardenCurrencyDynamicStepText;

    /// <summary>
    /// Opens the garden onboarding at its saved step unless that step equals the garden completion
    /// number.
    /// </summary>
    public override void KickoffOnboardingCheck()
    {
        if (SaveData.gardenOnboardingStepNumber != CottageData.gardenOnboardingCompletionStepNumber)
        {
            gardenOnboardingManager.OpenOnboardingToSpecificStep(SaveData.gardenOnboardingStepNumber);
        }
    }

    public override void ApplySpecialStepRule(int stepRule, bool sceneLoad = false)
    {
        // Saved before the switch so the stored step matches every rule applied, including skipped
        // ones. Case 5 may overwrite it afterwards.
        SaveData.gardenOnboardingStepNumber = stepRule;

        switch (stepRule)
        {
            case 0:  //The catalog is open...no rules just show first onboarding step
                // Owning gdn_table means the table is already repaired, so each of steps 0 to 3
                // moves straight on.
                if (SaveData.ownedDecorations.ContainsKey("gdn_table")) 
                {
                    gardenOnboardingManager.NextStep(); //The catalog is open...no rules just show first onboarding step
                }
                break;
            case 1: //just show first onboarding step
                if (SaveData.ownedDecorations.ContainsKey("gdn_table"))
                {
                    gardenOnboardingManager.NextStep();
                }
                break;
            case 2: //start attempting to repair the garden table
                if (SaveData.ownedDecorations.ContainsKey("gdn_table"))
                {
                    gardenOnboardingManager.NextStep();
                }
                else
                {
                    // Subscribed at step 2 so the handler is in place before step 3 clicks the
                    // table fix.
                    EventManager.instance.AddEventListener("onFixAnimationComplete", TableFixAnimationComplete);
                }
                break;
            case 3:  //Do the Table repair, after showing hint player had to open the menu
                if (SaveData.ownedDecorations.ContainsKey("gdn_table"))
                {
                    gardenOnboardingManager.NextStep();
                }
                else
                {

                    // Starts the table repair in code. TableFixAnimationComplete then advances the
                    // sequence when the fix animation finishes.
                    TableFixButton.showButton();
                    TableFixButton.SetCameraPos();
                    TableFixButton.onClick();
                }
                break;
            case 4:  //Show dialog / Ask player to go do the word game or the puzzle
                // Owning gdn_fgcenter skips both frontage steps, 4 and 5.
                if (SaveData.ownedDecorations.ContainsKey("gdn_fgcenter"))
                {
                    gardenOnboardingManager.NextStep();
                }
                else
                {
                    //Code for this step is updating the copy for the narrative text: step 2 text or step 3 text
                    if (SaveData.fentetiaCoins < (long)CottageData.itemCatalog["gdn_fgcenter_1"].VirtualCurrencyPrices["CC"])
                    {
                        // The price is the CC entry of catalog item gdn_fgcenter_1. With a price
                        // of 100 and 60 coins this text shows; with 100 coins or more the "earned
                        // enough" text shows instead.
                        GardenCurrencyDynamicStepText.text = "This is starting to look better!\nLet’s find another area to clear out…";
                    }
                    else
                    {
                        GardenCurrencyDynamicStepText.text = "Great job! You’ve earned enough to continue with your clean-ups.";
                    }
                }
                break;
            case 5:  //Do the frontage repair
                if (SaveData.ownedDecorations.ContainsKey("gdn_fgcenter"))
                {
                    gardenOnboardingManager.NextStep();
                }
                else 
                {
                    // Same price test as step 4: 60 coins against 100 opens the funds modal, and
                    // 100 starts the frontage fix.
                    if(SaveData.fentetiaCoins < (long)CottageData.itemCatalog["gdn_fgcenter_1"].VirtualCurrencyPrices["CC"])
                    {
                        NotEnoughFundsModal.SetActive(true);
                        // Resetting the saved step to 4 keeps the player on the earn-coins step,
                        // and the three glows mark the game entrances.
                        SaveData.gardenOnboardingStepNumber = 4;
                        WordGameGlow.ShowGlow();
                        SpiderGlow.ShowGlow();
                        PuzzleGlow.ShowGlow();
                    }
                    else
                    {
                        GardenFrontageFixButton.showButton();
                        GardenFrontageFixButton.SetCameraPos();
                        GardenFrontageFixButton.onClick();
                        // The handler also checks that gdn_fgcenter is owned, so a fix-complete
                        // event without that purchase does not advance.
                        EventManager.instance.AddEventListener("onFixAnimationComplete", GardenFrontageAnimationComplete);
                    }
                }
                break;
            case 6: //Played a game
                // Steps 6 and 7 both force the expanded UI, and step 8 calls it with false.
                exteriorExpandUI.forceExpandUI(true);
                break;
            case 7:
                exteriorExpandUI.forceExpandUI(true);
                break;
            case 8:
                exteriorExpandUI.forceExpandUI(false);
                break;
            case 9:  ///Setting up for FirstRun modal
                // Adding the flag locally first means a repeated step 9 sends no second PlayFab
                // save.
                if (!SaveData.sceneFirstRunFlags.ContainsKey(FirstRunFlag))
                {
                    SaveData.sceneFirstRunFlags.Add(FirstRunFlag, "true");

                    PlayfabUtils.saveFirstRunFlag(FirstRunFlag, (result) =>
                    {
                        // Parses the server function result. For example, newFlagAccepted true
                        // with moneyAwarded 25 shows "25", while 0 leaves empty text and hides the
                        // panel text.
                        FirstRunUpdateResponse updateResponse = JsonUtility.FromJson<FirstRunUpdateResponse>(result.FunctionResult.ToString());

                        if (FirstRunPanelCurrencyUI)
                        {
                            bool shouldShowPanelItem = updateResponse.newFlagAccepted && updateResponse.moneyAwarded > 0;
                            FirstRunPanelCurrencyUI.text = shouldShowPanelItem ? string.Format("{0}", updateResponse.moneyAwarded) : string.Empty;
                            FirstRunPanelUIText.SetActive(shouldShowPanelItem);
                        }


                        // Zero is treated as no value, so the coin balance is kept.
                        if (updateResponse.currentVC != 0)
                        {
                            SaveData.fentetiaCoins = updateResponse.currentVC;
                        }
                    });

                }
                break;
        }
    }

    /// <summary>
    /// Requires gardentutorialActive. It advances, unsubscribes and reports the garden step to
    /// PlayFab; unlike the frontage handler, it does not check ownership.
    /// </summary>
    void TableFixAnimationComplete(object e)
    {
        if (SaveData.gardentutorialActive)
        {
            gardenOnboardingManager.NextStep();
            EventManager.instance.RemoveEventListener("onFixAnimationComplete", TableFixAnimationComplete);
            PlayfabUtils.advancePlayfabGardenOnboardingStep(SaveData.gardenOnboardingStepNumber);
        }
    }

    /// <summary>
    /// Acts only while the garden tutorial is active and gdn_fgcenter is owned. Until then it stays
    /// subscribed and ignores other fix completions.
    /// </summary>
    void GardenFrontageAnimationComplete(object e)
    {
        if (SaveData.gardentutorialActive && SaveData.ownedDecorations.ContainsKey("gdn_fgcenter"))
        {
            gardenOnboardingManager.NextStep();
            PlayfabUtils.advancePlayfabGardenOnboardingStep(SaveData.gardenOnboardingStepNumber);
            EventManager.instance.RemoveEventListener("onFixAnimationComplete", GardenFrontageAnimationComplete);
        }
    }
    /// <summary>
    /// Writes the garden completion step locally and remotely, which KickoffOnboardingCheck
    /// compares against, and removes both fix listeners.
    /// </summary>
    public override void EndOnboarding()
    {
        SaveData.gardentutorialActive = false;
        SaveData.gardenOnboardingStepNumber = CottageData.gardenOnboardingCompletionStepNumber;
        PlayfabUtils.advancePlayfabGardenOnboardingStep(CottageData.gardenOnboardingCompletionStepNumber);
        gardenOnboardingManager.CloseOnboarding();
        EventManager.instance.RemoveEventListener("onFixAnimationComplete", TableFixAnimationComplete);
        EventManager.instance.RemoveEventListener("onFixAnimationComplete", GardenFrontageAnimationComplete);
    }

    public override void CloseOnboarding()
    {

    }

    /// <summary>
    /// Raises fixModeButtonPressed carrying the given button.
    /// </summary>
    public void ForceFixMode(UnityEngine.UI.Button btn)
    {
        FixButtonPressedEventData evtData = new FixButtonPressedEventData() { fixButton = btn };
        EventManager.instance.DispatchEvent("fixModeButtonPressed", evtData);
    }

    /// <summary>
    /// Removes both handlers so the shared event manager never calls into a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener("onFixAnimationComplete", TableFixAnimationComplete);
        EventManager.instance.RemoveEventListener("onFixAnimationComplete", GardenFrontageAnimationComplete);
    }

    /// <summary>
    /// Fields are filled by JsonUtility through matching key names. Absent keys stay false or 0.
    /// </summary>
    private struct FirstRunUpdateResponse
    {
        public bool newFlagAccepted;
        public int moneyAwarded;
        public int currentVC;
    }
}
