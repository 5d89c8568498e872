/*
 * Runs the interior part of the cottage onboarding, sharing SaveData.onboardingStepNumber and
 * tutorialActive with the exterior rules. Each repair step first checks whether its decoration
 * (int_window, int_fgtable or int_deskchair) is owned and skips ahead if it is. Otherwise it turns
 * off competing scene navigation, clicks the matching fix button in code and subscribes a handler
 * to "onFixAnimationComplete". Those handlers advance the manager, report the step to PlayFab,
 * unsubscribe and fire analytics. The writing desk repair compares coins with the catalog price
 * and, when short, points the player to the game glows.
 */
using UnityEngine;
using TMPro;


public class InteriorStepRules : StepRules
{
    [Header("References for special Rules")]
    public ExpandUI interiorExpandUI;
    public FixDialogButton WindowFixButton;
    public FixDialogButton GameTableFixButton;
    public FixDialogButton WritingDesFixButton;
    public GameObject NotEnoughFundsModal;
    public TMP_Text WritingDeskCurrencyDynamicStepText;
    public onboarding_Glow TriPeaksGlow;
    public onboarding_Glow KlondikeGlow;
    public onboarding_Glow TenByTenGlow;
    public onboarding_Glow DeskGlow;

    public SceneNavCollider DeskSceneNav;
    public SceneNavCollider TriPeaksSceneNav;
    public SceneNavCollider KlondikeSceneNav;
    public SceneNavCollider TenByTenSceneNav;

    public CombinedOnboardingManager interiorOnboardingManager;

    /// <summary>
    /// Opens onboarding at the saved shared step unless it equals the cottage completion number.
    /// </summary>
    public override void KickoffOnboardingCheck()
    {
        if (SaveData.onboardingStepNumber != CottageData.cottageOnboardingCompletionStepNumber)
        {
            interiorOnboardingManager.OpenOnboardingToSpecificStep(SaveData.onboardingStepNumber);
        }
    }
    public override void ApplySpecialStepRule(int stepRule, bool sceneLoad = false)
    {
        // Check if we are on a scene load, if so jump the Onboarding to the correct step.
        if (stepRule > 5 && stepRule < 8 && sceneLoad)
        {
            // On a scene load, steps 6 and 7 restart at step 5, and step 9 restarts at step 8. For
            // example, reopening at step 7 seeks to 5 rather than re-running the table fix. Step 8
            // and steps below 6 fall through and are applied normally.
            interiorOnboardingManager.SeekToSpecificStep(5);
            return;
        }

        if (stepRule == 9 && sceneLoad)
        {
            interiorOnboardingManager.SeekToSpecificStep(8);
            return;
        }

        switch (stepRule)
        {
            case 6:
                if (SaveData.ownedDecorations.ContainsKey("int_window"))
                {
                    interiorOnboardingManager.NextStep();
                }
                else
                {
                    // All four navigation colliders are off while the window fix runs.
                    DeskSceneNav.gameObject.SetActive(false);
                    TriPeaksSceneNav.gameObject.SetActive(false);
                    TenByTenSceneNav.gameObject.SetActive(false);
                    KlondikeSceneNav.gameObject.SetActive(false);
                    WindowFixButton.showButton();
                    WindowFixButton.SetCameraPos();
                    WindowFixButton.onClick();

                    // The handler also requires int_window to be owned before it advances.
                    EventManager.instance.AddEventListener("onFixAnimationComplete", InteriorWindowAnimationComplete);
                }
                break;
            case 7: //AUTOFIX THE game table
                if (SaveData.ownedDecorations.ContainsKey("int_fgtable"))
                {
                    interiorOnboardingManager.NextStep();
                }
                else
                {
                    // Subscribed before the fix is clicked, so the handler is registered when the
                    // table repair starts.
                    EventManager.instance.AddEventListener("onFixAnimationComplete", InteriorTableAnimationComplete);

                    TriPeaksSceneNav.gameObject.SetActive(false);
                    TenByTenSceneNav.gameObject.SetActive(false);
                    KlondikeSceneNav.gameObject.SetActive(false);

                    GameTableFixButton.showButton();
                    GameTableFixButton.SetCameraPos();
                    GameTableFixButton.onClick();
                }
                break;
            case 8: //waiting to do writing desk reapir
                if (SaveData.ownedDecorations.ContainsKey("int_deskchair"))
                {
                    interiorOnboardingManager.NextStep();
                }
                else
                {
                    // The desk stays unreachable while the text decides between looking for more
                    // repairs and continuing.
                    DeskSceneNav.gameObject.SetActive(false);

                    //Code for this step is updating the copy for the narrative text: step 2 text or step 3 text
                    if (SaveData.fentetiaCoins < (long)CottageData.itemCatalog["int_deskchair_3"].VirtualCurrencyPrices["CC"])
                    {
                        // The price is the CC entry of int_deskchair_3. For example, with a price
                        // of 200, 150 coins shows this text and 200 or more shows the "earned
                        // enough" text.
                        WritingDeskCurrencyDynamicStepText.text = "This is starting to look better!\nLet’s find something else to repair…";
                    }
                    else
                    {
                        WritingDeskCurrencyDynamicStepText.text = "Great job! You’ve earned enough to continue with your repairs.";
                    }
                }
                break;
            case 9: //WritingDesk Repair
                if (SaveData.ownedDecorations.ContainsKey("int_deskchair"))
                {
                    interiorOnboardingManager.NextStep();
                }
                else
                {
                    // The three game navigations come back on while the desk remains blocked.
                    TriPeaksSceneNav.gameObject.SetActive(true);
                    TenByTenSceneNav.gameObject.SetActive(true);
                    KlondikeSceneNav.gameObject.SetActive(true);
                    DeskSceneNav.gameObject.SetActive(false);
                    if (SaveData.fentetiaCoins < (long)CottageData.itemCatalog["int_deskchair_3"].VirtualCurrencyPrices["CC"])
                    {
                        // At 150 coins against a price of 200 the funds modal opens and the three
                        // game glows show. At 200 the desk fix runs.
                        NotEnoughFundsModal.SetActive(true);
                        SaveData.onboardingStepNumber = 8; //Need this to ensure we stay on the last step if player closes app; because BuyAndPlay will increment onboarding step by one.
                        KlondikeGlow.ShowGlow();
                        TenByTenGlow.ShowGlow();
                        TriPeaksGlow.ShowGlow();
                    }
                    else
                    {
                        WritingDesFixButton.showButton();
                        WritingDesFixButton.SetCameraPos();
                        WritingDesFixButton.onClick();
                        EventManager.instance.AddEventListener("onFixAnimationComplete", InteriorDeskChairAnimationComplete);
                    }
                }
                break;
            case 10: //Play the writing game
                // Step 10 re-enables the desk navigation that steps 6, 8 and 9 turned off.
                DeskGlow.ShowGlow();
                DeskSceneNav.gameObject.SetActive(true);
                break;
            case 11: //wait for game to launch in fix mode
                AnalyticsUtils.FireUnityAnalyticsCottageOnboardingEvent();
                break;
        }
    }

    /// <summary>
    /// Acts only while the tutorial is active and int_window is owned. It then advances, reports
    /// the new step, unsubscribes and fires analytics.
    /// </summary>
    void InteriorWindowAnimationComplete(object e)
    {
        if (SaveData.tutorialActive && SaveData.ownedDecorations.ContainsKey("int_window"))
        {
            interiorOnboardingManager.NextStep();
            PlayfabUtils.advancePlayfabOnboardingStep(SaveData.onboardingStepNumber);
            EventManager.instance.RemoveEventListener("onFixAnimationComplete", InteriorWindowAnimationComplete);
            AnalyticsUtils.FireUnityAnalyticsCottageOnboardingEvent();
        }
    }

    /// <summary>
    /// Same pattern as the window handler, gated on owning int_fgtable.
    /// </summary>
    void InteriorTableAnimationComplete(object e)
    {
        if (SaveData.tutorialActive && SaveData.ownedDecorations.ContainsKey("int_fgtable"))
        {
            interiorOnboardingManager.NextStep();
            PlayfabUtils.advancePlayfabOnboardingStep(SaveData.onboardingStepNumber);
            EventManager.instance.RemoveEventListener("onFixAnimationComplete", InteriorTableAnimationComplete);
            AnalyticsUtils.FireUnityAnalyticsCottageOnboardingEvent();
        }
    }

    /// <summary>
    /// Same pattern, gated on owning int_deskchair, so a failed purchase leaves it waiting.
    /// </summary>
    void InteriorDeskChairAnimationComplete(object e)
    {
        if (SaveData.tutorialActive && SaveData.ownedDecorations.ContainsKey("int_deskchair"))
        {
            interiorOnboardingManager.NextStep();
            PlayfabUtils.advancePlayfabOnboardingStep(SaveData.onboardingStepNumber);
            EventManager.instance.RemoveEventListener("onFixAnimationComplete", InteriorDeskChairAnimationComplete);
            AnalyticsUtils.FireUnityAnalyticsCottageOnboardingEvent();
        }
    }

    /// <summary>
    /// Only clears tutorialActive. Unlike the exterior rules, it does not store the completion
    /// step, close the manager or remove listeners.
    /// </summary>
    public override void EndOnboarding()
    {
        SaveData.tutorialActive = false;
    }

    public override void CloseOnboarding()
    {

    }

    /// <summary>
    /// Removes all three fix handlers so none is called after this object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener("onFixAnimationComplete", InteriorWindowAnimationComplete);
        EventManager.instance.RemoveEventListener("onFixAnimationComplete", InteriorTableAnimationComplete);
        EventManager.instance.RemoveEventListener("onFixAnimationComplete", InteriorDeskChairAnimationComplete);
    }

}
