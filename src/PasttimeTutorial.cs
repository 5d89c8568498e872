/*
 * Runs a step-by-step tutorial in its scene. A list of step objects is shown one at a time on a
 * canvas, with either the plain overlay or the ellipses overlay depending on each step's
 * UseInvisibleOverlay. On the first visit, Start records the first-run flag locally and in PlayFab
 * and shows the first-run panel straight away, while the server reply fills in the awarded amount
 * later. OpenOnboarding hides that panel and starts at step 0, and NextStep and PrevStep then move
 * within index 0 to maxStep.
 */
using System.Collections.Generic;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;


public class PasttimeTutorial : MonoBehaviour
{
    public Canvas OnboardingCanvas;
    public GameObject Overlay;
    public GameObject EllipsesOverlay;
    public bool UseEllipsesOverlay;
    public List<PasttimeTutorialSteps> OnboardingSteps;
    public GameObject FirstRunPanel;
    public string FirstRunFlag;
    public TMP_Text FirstRunPanelCurrencyUI;
    public TMP_Text FirstRunPanelDescription2;
    public GameObject FirstRunPanelUIText;

    private int currentStep;
    private int maxStep = 0;

    void Start()
    {

       
        // Last valid index: 4 steps give 3, and an empty list gives -1, so NextStep never
        // advances.
        maxStep = OnboardingSteps.Count - 1;

        // The local flag is set before saving, so later loads of the scene skip the first-run
        // panel.
        if (!SaveData.sceneFirstRunFlags.ContainsKey(this.FirstRunFlag))
        {
            SaveData.sceneFirstRunFlags.Add(this.FirstRunFlag, "true");

            PlayfabUtils.saveFirstRunFlag(this.FirstRunFlag, (result) =>
            {
                FirstRunUpdateResponse updateResponse = JsonUtility.FromJson<FirstRunUpdateResponse>(result.FunctionResult.ToString());

                if (FirstRunPanelCurrencyUI)
                {
                    bool shouldShowPanelItem = updateResponse.newFlagAccepted && updateResponse.moneyAwarded > 0;
                    FirstRunPanelCurrencyUI.text = shouldShowPanelItem ? string.Format("{0}", updateResponse.moneyAwarded) : string.Empty;
                    // Here the text object is activated whenever the currency text exists, even
                    // when a reply without an award leaves that text empty.
                    FirstRunPanelUIText.SetActive(true);
                }

                if (updateResponse.currentVC != 0)
                {
                    SaveData.fentetiaCoins = updateResponse.currentVC;
                }
            });

            // Shown right away, without waiting for the PlayFab reply.
            ShowFirstRunModal();

        }
    }

    private void GoToStep(int step)
    {
        SetAllStepsInactive();
        // All steps are hidden first so exactly one step is visible.
        OnboardingSteps[step].gameObject.SetActive(true);
    }
    public void NextStep()
    {
        // Stops at maxStep: at step 3 of 4 steps, the call does nothing.
        if (currentStep + 1 <= maxStep)
        {
            currentStep++;
            GoToStep(currentStep);
            if (OnboardingSteps[currentStep].UseInvisibleOverlay)
            {
                Overlay.SetActive(false);
                EllipsesOverlay.SetActive(true);
            } else
            {
                Overlay.SetActive(true);
                EllipsesOverlay.SetActive(false);
            }
        }
    }

    public void PrevStep()
    {
        // Stops at step 0.
        if (currentStep - 1 >= 0)
        {
            currentStep--;
            // As in NextStep, the step's overlay choice is applied.
            GoToStep(currentStep);
            Overlay.SetActive(!OnboardingSteps[currentStep].UseInvisibleOverlay);
            EllipsesOverlay.SetActive(OnboardingSteps[currentStep].UseInvisibleOverlay);
        }
    }

    public void OpenOnboarding()
    {
        OnboardingCanvas.gameObject.SetActive(true);
        FirstRunPanel.SetActive(false);
        // Only step 0 is activated here, without hiding the others first, and currentStep is reset
        // to match.
        OnboardingSteps[0].gameObject.SetActive(true);
        if (OnboardingSteps[0].UseInvisibleOverlay)
        {
            Overlay.SetActive(false);
            EllipsesOverlay.SetActive(true);
        }
        else
        {
            Overlay.SetActive(true);
            EllipsesOverlay.SetActive(false);
        }
        currentStep = 0;
    }

    public void CloseOnboarding()
    {
        SetAllStepsInactive();
        FirstRunPanel.SetActive(false);
        // Hiding the steps and the panel before the canvas leaves nothing active for the next
        // OpenOnboarding or ShowFirstRunModal.
        OnboardingCanvas.gameObject.SetActive(false);
    }

    private void SetAllStepsInactive()
    {
        foreach (PasttimeTutorialSteps step in OnboardingSteps)
        {
            step.gameObject.SetActive(false);
        }
    }

    private void ShowFirstRunModal()
    {
        // The canvas is turned on because the panel lives on it, and the steps are hidden so only
        // the panel shows.
        OnboardingCanvas.gameObject.SetActive(true);
        SetAllStepsInactive();
        FirstRunPanel.SetActive(true);
    }
    /// <summary>
    /// JsonUtility matches these field names to JSON keys; absent keys leave false or 0.
    /// </summary>
    private struct FirstRunUpdateResponse
    {
        public bool newFlagAccepted;
        public int moneyAwarded;
        public int currentVC;
    }
}
