/*
 * Advances onboarding when the writing desk loads. If the main tutorial is at WritingDeskStepNum
 * (10 by default), or the garden tutorial is at step 6, that counter moves forward by one and the
 * new step is sent to PlayFab.
 */
using UnityEngine;

public class WritingDeskGeneralOnboardingAdvance: MonoBehaviour
{
    [SerializeField]
    private int WritingDeskStepNum = 10;
    private int WritingDeskGardenStepNum = 6;

    void Start()
    {
        if(SaveData.tutorialActive && SaveData.onboardingStepNumber == WritingDeskStepNum)
        {
            SaveData.onboardingStepNumber = WritingDeskStepNum + 1;
            PlayfabUtils.advancePlayfabOnboardingStep(SaveData.onboardingStepNumber);
        }

        if (SaveData.gardentutorialActive && SaveData.gardenOnboardingStepNumber == WritingDeskGardenStepNum)
        {
            SaveData.gardenOnboardingStepNumber = WritingDeskGardenStepNum + 1;
            PlayfabUtils.advancePlayfabGardenOnboardingStep(SaveData.gardenOnboardingStepNumber);
        }
    }
}
