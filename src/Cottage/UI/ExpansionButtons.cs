/*
 * Drives the three expansion tabs of a parent Portal. A click switches the portal's view, moves
 * the highlight to the chosen tab and blocks further clicks until the switch animation has had
 * time to finish. View changes raised by the portal itself also move the highlight. After a
 * purchase or a restore reported by the store library's static events, the inventory is fetched
 * again and the garden's purchased label is shown when the entitlement is found.
 */
namespace Cottage.UI
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    public class ExpansionButtons : MonoBehaviour
    {
        [SerializeField]
        Button cottage;
        [SerializeField]
        Button garden;
        [SerializeField]
        Button kitchen;
        [SerializeField]
        Sprite selectedFrame;
        [SerializeField]
        Sprite unselectedFrame;
        [SerializeField]
        Image cottageSelectedFrame;
        [SerializeField]
        Image gardenSelectedFrame;
        [SerializeField]
        Image kitchenSelectedFrame;
        [SerializeField]
        GameObject cottageSecondaryFrame;
        [SerializeField]
        GameObject gardenSecondaryrame;
        [SerializeField]
        GameObject kitchenSecondaryFrame;
        [SerializeField]
        GameObject gardenPurchasedLabel;
        [SerializeField]
        GameObject kitchenPurchasedLabel;
        /// <summary>
        /// True while a switch animation runs; a click handler sets it and
        /// UnlockButtonsAfterDuration clears it.
        /// </summary>
        [SerializeField]
        bool buttonAnimationLock;

        /// <summary>
        /// Looked up once in Start; the click handlers read its animationDuration.
        /// </summary>
        PortalExpansionSwitchSettings animationSettings;

        private void Start()
        {
            SetupButtons();
            RefreshPurchasedStatus();
            SetupIAPListeners();
            CacheAnimationSettings();
        }

        private void OnEnable()
        {
            // The subscription follows the enable state, so a disabled bar stops following view
            // switches; OnDisable removes it.
            GetComponentInParent<Portal>().onSwitchExpansionView += ExpansionSwitched;
        }

        void OnDisable()
        {
            Portal portal = GetComponentInParent<Portal>();
            // GetComponentInParent can return null here, so the removal is only attempted when a
            // Portal is found.
            if (portal != null)
            {
                portal.onSwitchExpansionView -= ExpansionSwitched;
            }
        }

        public void ExpansionSwitched(Expansion e)
        {
            UpdateButtonSelectStatus(e);
        }

        private void SetupIAPListeners()
        {
            // These events are static, so the handlers stay registered after this object is
            // destroyed unless CleanupIAPListeners removes them in OnDestroy.
            SIS.IAPManager.purchaseSucceededEvent += HandleSuccessfulPurchase;
            SIS.IAPManager.restoreTransactionsFinishedEvent += HandleSuccessfulRestorePurchase;
        }

        void CacheAnimationSettings()
        {
            animationSettings = GetComponentInParent<PortalExpansionSwitchSettings>();

            if (animationSettings == null)
            {
                Debug.LogWarning("Could not find PortalExpansionSwitchSettings in parent.");
            }
        }

        void HandleSuccessfulPurchase(string productID)
        {
            StartCoroutine(DelayedRefreshPurchasedStatus());
        }

        void HandleSuccessfulRestorePurchase(bool success) 
        {
            StartCoroutine(DelayedRefreshPurchasedStatus());
        }

        IEnumerator DelayedRefreshPurchasedStatus()
        {
            // One second passes before the inventory request is sent; the refresh then happens in
            // the request's callback, not in this coroutine.
            float buffer = 1.0f;

            yield return new WaitForSeconds(buffer);

            PlayfabUtils.GetUserInventory(new PlayFab.ClientModels.GetUserInventoryRequest(),
                results =>
                {
                    // Replaces the shared cached inventory, which IsExpansionPurchased reads,
                    // before the label is refreshed.
                    SaveData.userInventory = results.Inventory;
                    RefreshPurchasedStatus();
                });
        }

        /// <summary>
        /// Listeners are added once from Start; calling this again would add a second listener to
        /// each button.
        /// </summary>
        void SetupButtons()
        {
            cottage.onClick.AddListener(() =>{
                OnCottageClicked();
            });

            garden.onClick.AddListener(() =>{
                OnGardenClicked();
            });

            kitchen.onClick.AddListener(() =>{
                OnKitchenClicked();
            });
        }

        void RefreshPurchasedStatus()
        {
            // Only ever turns the garden label on; nothing here hides it or touches the kitchen
            // label.
            if (IAP.IAP.Instance.IsExpansionPurchased(Expansion.Garden))
            {
                gardenPurchasedLabel.SetActive(true);
            }
        }

        void OnCottageClicked()
        {
            if (buttonAnimationLock)
            {
                return; 
            }
            GetComponentInParent<Portal>().SwitchView(Expansion.Cottage);
            UpdateButtonSelectStatus(Expansion.Cottage);

            // The lock is set after the switch starts, so this click goes through and later clicks
            // return early until the unlock.
            buttonAnimationLock = true;
            StartCoroutine(UnlockButtonsAfterDuration(animationSettings.animationDuration));
        }

        void OnGardenClicked()
        {   
            if (buttonAnimationLock)
            {
                return; 
            }
            GetComponentInParent<Portal>().SwitchView(Expansion.Garden);
            UpdateButtonSelectStatus(Expansion.Garden);

            buttonAnimationLock = true;
            StartCoroutine(UnlockButtonsAfterDuration(animationSettings.animationDuration)); 
        }

        void OnKitchenClicked()
        {
            if (buttonAnimationLock)
            {
                return;
            }
        }

        IEnumerator UnlockButtonsAfterDuration(float duration)
        {
            float buffer = 0.1f;

            // Waits for the animation length plus 0.1 s; with an animationDuration of 0.5, the
            // tabs unlock after 0.6 s.
            yield return new WaitForSeconds(duration + buffer);

            buttonAnimationLock = false;
        }

        void ResetSelection()
        {
            cottageSelectedFrame.sprite = unselectedFrame;
            gardenSelectedFrame.sprite = unselectedFrame;
            kitchenSelectedFrame.sprite = unselectedFrame;

            cottageSecondaryFrame.SetActive(false);
            gardenSecondaryrame.SetActive(false);
            kitchenSecondaryFrame.SetActive(false);
        }

        void UpdateButtonSelectStatus(Expansion e)
        {
            // Clearing every frame first leaves at most one tab highlighted; a value with no case
            // leaves all three unselected.
            ResetSelection();
            RefreshPurchasedStatus();

            switch (e)
            {
                case Expansion.Cottage:
                    cottageSelectedFrame.sprite = selectedFrame;
                    cottageSecondaryFrame.SetActive(true);
                    break;

                case Expansion.Garden:
                    gardenSelectedFrame.sprite = selectedFrame;
                    gardenSecondaryrame.SetActive(true);
                    break;

                case Expansion.Kitchen:
                    kitchenSelectedFrame.sprite = selectedFrame;
                    kitchenSecondaryFrame.SetActive(true);
                    break;
            }
        }

        void OnDestroy()
        {
            CleanupIAPListeners();
        }

        private void CleanupIAPListeners()
        {
            SIS.IAPManager.purchaseSucceededEvent -= HandleSuccessfulPurchase;
            SIS.IAPManager.restoreTransactionsFinishedEvent -= HandleSuccessfulRestorePurchase;
        }
    }
}
