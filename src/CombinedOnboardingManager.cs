using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

/// <summary>
/// Class for onboarding handling.
/// Owns onboarding step lists.
/// 
/// Can enter and exit onboarding steps with button clicks / code
/// Designed with both world and screenspace onboarding. 
/// Sends "activate special step" messages to different subclasses/callbacks for different rules.
/// Does not define any special step rules. 
/// </summary>
public class CombinedOnboardingManager : MonoBehaviour
{
    public Canvas ScreenSpaceOnboardingCanvas;
    public Canvas WorldOnboardingCanvas;


    // screen space onboarding steps
    public List<OnboardingStep> ScreenSpaceOnboardingSteps;

    // world onboarding steps
    public List<OnboardingStep> WorldOnboardingSteps;

    // applies invisible overlays
    public GameObject InvisibleOverlay;

    // lets the game decide what extra rules are attached to these steps
    public StepRules StepRuleClass;

    private int currentStep;
    private int maxStep;
    private bool inProgress; // used to make sure this runs once

    public bool IsGeneralOnboarding;


    private void Start()
    {
        // Counts only the screen space list; the world list must have at least as many steps.
        maxStep = ScreenSpaceOnboardingSteps.Count - 1;
        StepRuleClass.KickoffOnboardingCheck();
    }

    private void GoToStep(int step)
    {
        // Hides every step first so only the chosen pair is left showing.
        SetAllStepsInactive();
        ScreenSpaceOnboardingSteps[step].gameObject.SetActive(true);
        WorldOnboardingSteps[step].gameObject.SetActive(true);
    }

    public void NextStep()
    {
        // On the last step this branch fails and the end rule below runs instead.
        if (currentStep + 1 <= maxStep)
        {
            currentStep++;

            if (IsGeneralOnboarding)
            {
                // Only the general onboarding saves its progress.
                SaveData.onboardingStepNumber = currentStep;
            }

            GoToStep(currentStep);

            // activate step rule here (show certain objects, close things, etc.)
            StepRuleClass.ApplySpecialStepRule(currentStep);

            // Set after the step rule, so the overlay follows the step's own setting.
            InvisibleOverlay.SetActive(ScreenSpaceOnboardingSteps[currentStep].UseInvisibleOverlay);
        }
        else if (currentStep == maxStep)
        {
            // Activate end rule here (show UI, take actions, run prompts, etc.)
            // this should be overwritten for levels that require special actions
            StepRuleClass.EndOnboarding();
        }
    }

    public void PrevStep()
    {
        if (currentStep - 1 >= 0)
        {
            currentStep--;
            GoToStep(currentStep);
        }
    }

    public void OpenOnboarding()
    {
        ScreenSpaceOnboardingCanvas.gameObject.SetActive(true);
        WorldOnboardingCanvas.gameObject.SetActive(true);
        // Unlike the other openers, earlier steps are not hidden and the overlay is left as it is.
        ScreenSpaceOnboardingSteps[0].gameObject.SetActive(true);
        WorldOnboardingSteps[0].gameObject.SetActive(true);
        currentStep = 0;
        // special rule if the user visits or revisits the onboarding
        StepRuleClass.ApplySpecialStepRule(0);
        inProgress = true;
    }

    public void OpenOnboardingToSpecificStep(int specificStep)
    {
        ScreenSpaceOnboardingCanvas.gameObject.SetActive(true);
        WorldOnboardingCanvas.gameObject.SetActive(true);
        ScreenSpaceOnboardingSteps[specificStep].gameObject.SetActive(true);
        WorldOnboardingSteps[specificStep].gameObject.SetActive(true);

        currentStep = specificStep;
        // special rule if the user visits or revisits the onboarding
        StepRuleClass.ApplySpecialStepRule(specificStep, true);
        inProgress = true;

        InvisibleOverlay.SetActive(ScreenSpaceOnboardingSteps[currentStep].UseInvisibleOverlay);
    }

    public void SeekToSpecificStep(int specificStep)
    {
        ScreenSpaceOnboardingCanvas.gameObject.SetActive(true);
        WorldOnboardingCanvas.gameObject.SetActive(true);

        // A step rule seeks back from the step just opened, so that step is hidden here.
        GoToStep(specificStep);

        currentStep = specificStep;
        // special rule if the user visits or revisits the onboarding
        StepRuleClass.ApplySpecialStepRule(specificStep);
        inProgress = true;

        InvisibleOverlay.SetActive(ScreenSpaceOnboardingSteps[currentStep].UseInvisibleOverlay);
    }

    public void CloseOnboarding()
    {
        SetAllStepsInactive();
        ScreenSpaceOnboardingCanvas.gameObject.SetActive(false);
        WorldOnboardingCanvas.gameObject.SetActive(false);
        InvisibleOverlay.SetActive(false);


        // Cleared before the rule class runs, so it sees onboarding as already closed.
        inProgress = false;

        StepRuleClass.CloseOnboarding();
    }

    private void SetAllStepsInactive()
    {
        foreach (OnboardingStep step in ScreenSpaceOnboardingSteps)
        {
            step.gameObject.SetActive(false);
        }

        foreach (OnboardingStep step in WorldOnboardingSteps)
        {
            step.gameObject.SetActive(false);
        }
    }

    public bool OnboardingInProgress()
    {
        return inProgress;
    }
}
