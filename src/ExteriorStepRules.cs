/*
 * Runs the exterior scene's part of the cottage onboarding. ApplySpecialStepRule takes a step
 * number and, per step, toggles scene objects, triggers the door repair, forces the expand UI or
 * fires analytics. Progress lives in the shared static SaveData.onboardingStepNumber and
 * tutorialActive. KickoffOnboardingCheck reopens the manager at the saved step unless it equals
 * the cottage completion number. Step 3 subscribes DoorFixAnimationComplete to
 * "onFixAnimationComplete" before step 4 clicks the door fix in code, so the listener is already
 * in place when that repair completes.
 */
using UnityEngine;
using PlayFab.ClientModels;
using TMPro;


public class ExteriorStepRules : StepRules
{
    [Header("References for special Rules")]
    public FixDialogButton DoorFixButton;
    public ExpandUI exteriorExpandUI;
    public SceneNavCollider doorSceneNav;
    public CombinedOnboardingManager exteriorOnboardingManager;
    public onboarding_Glow DoorGlow;
    public string FirstRunFlag;
    public TMP_Text FirstRunPanelCurrencyUI;
    public GameObject FirstRunPanelUIText;

    /// <summary>
    /// Opens onboarding at the saved step. When the saved number equals the completion number
    /// nothing opens, so a finished onboarding is not shown again.
    /// </summary>
    public override void KickoffOnboardingCheck()
    {
        if(SaveData.onboardingStepNumber != CottageData.cottageOnboardingCompletionStepNumber)
        {
            exteriorOnboardingManager.OpenOnboardingToSpecificStep(SaveData.onboardingStepNumber);
        }
    }

    public override void ApplySpecialStepRule(int stepRule, bool sceneLoad = false)
    {
        // On a scene load at steps 1 to 4, the rule is not applied and the sequence is rewound to
        // step 0 instead. For example, reopening at step 3 neither adds the step 3 listener nor
        // clicks the door fix.
        if (stepRule > 0 && stepRule <= 4 && sceneLoad)
        {
            //seek back to the first hotspot glow
            exteriorOnboardingManager.SeekToSpecificStep(0);
            return;
        }

        switch (stepRule)
        {
            case 0:
                AnalyticsUtils.FireUnityAnalyticsCottageOnboardingStart();
                // Door navigation stays disabled from step 0 until step 5 turns it back on.
                doorSceneNav.gameObject.SetActive(false);
                break;
            case 3:
                // Subscribed one step before the door fix is clicked. The handler removes itself
                // once it fires while the tutorial is active.
                EventManager.instance.AddEventListener("onFixAnimationComplete", DoorFixAnimationComplete);
                break;
            case 4:
                // Shows the door fix button, frames the camera on it and clicks it in code, so the
                // repair starts without player input.
                DoorFixButton.showButton();
                DoorFixButton.SetCameraPos();
                DoorFixButton.onClick();
                break;
            case 5:
                doorSceneNav.gameObject.SetActive(true);
                DoorGlow.ShowGlow();
                break;
            case 11:
                exteriorExpandUI.forceExpandUI(true);
                break;
            case 12:
                AnalyticsUtils.FireUnityAnalyticsCottageOnboardingEvent();
                exteriorExpandUI.forceExpandUI(false);
                break;
            case 13:  ///Setting up for FirstRun modal
                // The flag is added locally before the PlayFab save, so running step 13 again
                // finds the key and sends no second save.
                if (!SaveData.sceneFirstRunFlags.ContainsKey(FirstRunFlag))
                {
                    SaveData.sceneFirstRunFlags.Add(FirstRunFlag, "true");

                    PlayfabUtils.saveFirstRunFlag(FirstRunFlag, (result) =>
                    {
                        // Parses the server function result as JSON. For example, newFlagAccepted
                        // true with moneyAwarded 50 shows "50" and activates the panel text, while
                        // moneyAwarded 0 sets empty text and hides it.
                        FirstRunUpdateResponse updateResponse = JsonUtility.FromJson<FirstRunUpdateResponse>(result.FunctionResult.ToString());

                        if (FirstRunPanelCurrencyUI)
                        {
                            bool shouldShowPanelItem = updateResponse.newFlagAccepted && updateResponse.moneyAwarded > 0;
                            FirstRunPanelCurrencyUI.text = shouldShowPanelItem ? string.Format("{0}", updateResponse.moneyAwarded) : string.Empty;
                            FirstRunPanelUIText.SetActive(shouldShowPanelItem);
                        }

                        // A currentVC of 0 is treated as no value and leaves the local coin
                        // balance unchanged.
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
    /// Does nothing unless the tutorial is active. Otherwise it advances one step, unsubscribes so
    /// it acts once, then sends SaveData.onboardingStepNumber to PlayFab and fires analytics.
    /// </summary>
    void DoorFixAnimationComplete(object e)
    {
        if (SaveData.tutorialActive)
        {
            exteriorOnboardingManager.NextStep();
            EventManager.instance.RemoveEventListener("onFixAnimationComplete", DoorFixAnimationComplete);
            PlayfabUtils.advancePlayfabOnboardingStep(SaveData.onboardingStepNumber);
            AnalyticsUtils.FireUnityAnalyticsCottageOnboardingEvent();
        }
    }

    /// <summary>
    /// Stores the completion step locally and in PlayFab, which is the value KickoffOnboardingCheck
    /// compares against, then closes the manager and drops the door listener.
    /// </summary>
    public override void EndOnboarding()
    {
        SaveData.tutorialActive = false;
        SaveData.onboardingStepNumber = CottageData.cottageOnboardingCompletionStepNumber;
        PlayfabUtils.advancePlayfabOnboardingStep(CottageData.cottageOnboardingCompletionStepNumber);
        exteriorOnboardingManager.CloseOnboarding();
        EventManager.instance.RemoveEventListener("onFixAnimationComplete", DoorFixAnimationComplete);
		AnalyticsUtils.FireUnityAnalyticsCottageOnboardingComplete();
    }

    public override void CloseOnboarding()
    {

    }

    /// <summary>
    /// Raises fixModeButtonPressed with the given button, as if that button had been pressed.
    /// </summary>
    public void ForceFixMode(UnityEngine.UI.Button btn)
    {
        FixButtonPressedEventData evtData = new FixButtonPressedEventData() { fixButton = btn };
        EventManager.instance.DispatchEvent("fixModeButtonPressed", evtData);
    }

    /// <summary>
    /// Unsubscribing here stops the shared event manager from calling a handler on a destroyed
    /// object.
    /// </summary>
    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener("onFixAnimationComplete", DoorFixAnimationComplete);
    }

    /// <summary>
    /// JsonUtility fills these fields by matching JSON keys to field names. Keys that are absent
    /// leave false or 0.
    /// </summary>
    private struct FirstRunUpdateResponse
    {
        public bool newFlagAccepted;
        public int moneyAwarded;
        public int currentVC;
    }
}
