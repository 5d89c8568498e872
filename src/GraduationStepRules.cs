/*
 * Runs the onboarding that follows an expansion repair. KickoffOnboardingCheck waits for
 * "fixModeComplete" only when the current expansion is not yet fixed, and startOnboarding opens
 * the manager once, then unsubscribes. The step rules expand the UI, open the catalog at a chosen
 * section and fade in the step 3 group. They then close the catalog, enter decorate mode and swap
 * two context menu images to a given sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GraduationStepRules : StepRules
{
    [Header("References for special Rules")]
    public Catalog CatalogCanvas;
    public ExpandUI expandUI;
    public Image FakeContextMenu1;
    public Image FakeContextMenu2;
    public Sprite FakeContextMenuSprite;
    public CanvasGroup fadeStep3;
    public CanvasGroup fadeStep6;
    public Button DecorateButton;
    public string CatalogSectionId;
    public CombinedOnboardingManager graduationOnboardingManager;

    
    public override void KickoffOnboardingCheck()
    {
        if (!SaveData.getCurrentExpansionFixStatus()) //Expansion Not complete, showing onboarding
        {
            EventManager.instance.AddEventListener("fixModeComplete", startOnboarding);
        }
    }

    private void startOnboarding(object e)
    {
        graduationOnboardingManager.OpenOnboarding();
        // Unsubscribing right after opening makes later fix completions leave onboarding alone.
        EventManager.instance.RemoveEventListener("fixModeComplete", startOnboarding);
    }

    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener("fixModeComplete", startOnboarding);
    }

    public override void ApplySpecialStepRule(int stepRule, bool sceneLoad = false)
    {
       switch (stepRule)
       {
            case 2:
                expandUI.forceExpandUI(true);
                break;
            case 3:
                expandUI.forceExpandUI(false);
                // Alpha is zeroed first so the DOTween fade goes from invisible to full over one
                // second, starting after a one-second delay.
                fadeStep3.alpha = 0;
                // "Open" the catalog
                CatalogCanvas.Open();
                // Opens the section named by CatalogSectionId, then moves one page further.
                CatalogCanvas.GoToSectionID(CatalogSectionId);
                CatalogCanvas.NextPage();
                fadeStep3.DOFade(1f, 1f).SetDelay(1f);
                break;
            case 6:
                CatalogCanvas.Close();
                fadeStep6.alpha = 0;
                fadeStep6.DOFade(1f, 1f).SetDelay(1f);
                // Enters decorate mode by raising decorateButtonPressed with DecorateButton.
                ForceDecorateMode();
                FakeContextMenu1.sprite = FakeContextMenuSprite;
                break;
            case 7:
                FakeContextMenu2.sprite = FakeContextMenuSprite;
                break;
       }
    }

    public override void EndOnboarding()
    {

    }

    public override void CloseOnboarding()
    {

    }

    public void ForceDecorateMode()
    {
        DecorateButtonPressedEventData evtData = new DecorateButtonPressedEventData() { decorateButton = DecorateButton };
        EventManager.instance.DispatchEvent("decorateButtonPressed", evtData);
    }
}
