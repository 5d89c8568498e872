using UnityEngine;

/// <summary>
/// Game-specific hooks that CombinedOnboardingManager calls as the player moves through steps.
/// </summary>
public abstract class StepRules : MonoBehaviour
{
    public abstract void KickoffOnboardingCheck();

    // apply the special step you entered
    public abstract void ApplySpecialStepRule(int stepRule, bool sceneLoad = false);

    // Define logic for ending the onboarding process
    public abstract void EndOnboarding();

    // Define logic to close onboarding
    public abstract void CloseOnboarding();
}
