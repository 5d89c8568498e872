/*
 * Runs the desktop purchase modal for one expansion, switching between purchase, activate, delayed
 * and failed states by toggling their parent objects. Buying happens on an external web page, so
 * the modal learns of a purchase by fetching the PlayFab inventory again and checking it for the
 * entitlement. When the entitlement is found, the garden scene is loaded through LoaderManager.
 */
using DG.Tweening;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Cottage.UI
{
    public class PurchaseExpansionDesktopModal : MonoBehaviour, IPurchaseExpansionModal
    {
        [SerializeField]
        Expansion expansion;
        [SerializeField]
        string expansionTitle;
        [SerializeField]
        CanvasGroup cg;
        [SerializeField]
        RectTransform contentParent;
        [SerializeField]
        TMP_Text title;
        [SerializeField]
        TMP_Text subtitle;
        [SerializeField]
        TMP_Text playerIsoCode; 
        [SerializeField]
        GameObject purchaseStateParent;
        [SerializeField]
        GameObject activateStateParent;
        [SerializeField]
        GameObject delayedPurchaseStateParent;
        [SerializeField]
        GameObject purchaseFailedStateParent;


        /// <summary>
        /// Reads the cached SaveData.userInventory, so the answer reflects the last inventory
        /// fetch, not the store.
        /// </summary>
        bool IsExpansionPurchased { get { return IAP.IAP.Instance.IsExpansionPurchased(expansion); } }

        void IPurchaseExpansionModal.ShowModal()
        {
            Debug.Log("Begin expansion IAP flow for " + expansionTitle);
            Initialize();
        }

        private void Start()
        {
            Initialize();
        }

        void Initialize()
        {
            // Each call restarts the fade from alpha 0 and picks the state from the cached
            // inventory.
            FadeInModal();
            gameObject.SetActive(true);
            if (IsExpansionPurchased)
            {
                ShowActivateState();
            }
            else
            {
                ShowPurchaseState();
            }

            // Shows the currency code taken from the base expansion product's store metadata.
            playerIsoCode.SetText("ISO Code: " + IAP.IAP.Instance.GetPlayerCurrencyISO()); 
        }

        void FadeInModal()
        {
            cg.alpha = 0.0f; 
            cg.DOFade(1.0f, 1.0f); 
        }

        void HandleFailedPurchase(string productID)
        {
            ShowFailedPurchaseState();
        }

        public void ShowActivateState()
        {
            ClearStates();
            SetModalTitle(expansionTitle);
            SetSubtitle("Expansion Pack Purchased!");
            activateStateParent.SetActive(true);
        }

        public void ShowDelayedPurchaseState()
        {
            ClearStates();
            SetModalTitle(expansionTitle);
            SetSubtitle("Expansion Pack");
            // Starts after the ClearStates resize to 1028.7 by 733.2, giving the delayed state a
            // larger 1157.7 by 1341.3 panel over 0.3 s.
            contentParent.DOSizeDelta(new Vector2(1157.7f, 1341.3f), 0.3f);
            delayedPurchaseStateParent.SetActive(true);
        }

        public void ShowPurchaseState()
        {
            ClearStates();
            SetModalTitle(expansionTitle);
            SetSubtitle("Expansion Pack");
            purchaseStateParent.SetActive(true);
        }

        void ShowFailedPurchaseState()
        {
            ClearStates();
            SetModalTitle("Could not purchase " + expansionTitle);
            SetSubtitle("");
            purchaseFailedStateParent.SetActive(true);
        }

        /// <summary>
        /// Every state method calls this first, so only one state parent is active at a time and
        /// the panel starts resizing to its default size.
        /// </summary>
        void ClearStates()
        {
            purchaseStateParent.SetActive(false);
            activateStateParent.SetActive(false);
            delayedPurchaseStateParent.SetActive(false);
            purchaseFailedStateParent.SetActive(false);
            contentParent.DOSizeDelta(new Vector2(1028.7f, 733.2f), 0.3f);
        }

        public void OnEnterExpansionClicked()
        {
            // Garden hides the modal and loads its scene; Kitchen only hides the modal, and any
            // other value does nothing.
            switch (expansion)
            {
                case Expansion.Garden:
                    gameObject.SetActive(false); 
                    LoadGarden();
                    break;

                case Expansion.Kitchen:
                    gameObject.SetActive(false);
                    break;
            }
        }

        public void OnCheckPurchaseClicked()
        {
            // The inventory is fetched fresh so that a purchase made on the web page since the
            // last fetch is seen; the cache is updated before the check.
            PlayfabUtils.GetUserInventory(new GetUserInventoryRequest(),
                results =>
                {
                    SaveData.userInventory = results.Inventory;
                    bool purchaseWasSuccessful = IAP.IAP.Instance.IsExpansionPurchased(expansion);

                    if (purchaseWasSuccessful)
                    {
                        LoadGarden();
                    }
                    else
                    {
                        // A check that finds no entitlement shows the failed state, from which
                        // OnRetryClicked returns to the purchase state.
                        ShowFailedPurchaseState();
                    }
                });
        }

        public void OnActivatePurchaseClicked()
        {
            PlayfabUtils.GetUserInventory(new GetUserInventoryRequest(),
                results =>
                {
                    SaveData.userInventory = results.Inventory;
                    bool purchaseWasSuccessful = IAP.IAP.Instance.IsExpansionPurchased(expansion);

                    if (purchaseWasSuccessful)
                    {
                        LoadGarden();
                    }
                    else
                    {
                        // Unlike OnCheckPurchaseClicked, a missing entitlement here leads to the
                        // delayed purchase state rather than the failed one.
                        ShowDelayedPurchaseState();
                    }
                });
        }

        public void OnRetryClicked()
        {
            ShowPurchaseState();
        }

        public void LoadGarden()
        {
            LoaderSettings loaderSettings = new LoaderSettings()
            {
                loaderPreset = LoaderPreset.COTTAGE,
                nextScenes = new string[] { "SummerGarden" },
                sceneDependentLoad = false
            };
            // Loads the SummerGarden scene with the cottage loader preset.
            LoaderManager.instance.Load(loaderSettings);
        }

        public void OnPurchaseExpansionButtonClicked()
        {
            // Opens the external purchase page; nothing here waits for it, and the purchase is
            // only seen after a later inventory fetch.
            Application.OpenURL("https://www.alverio.com/summergarden");
        }

        public void OnCustomerServiceButtonClicked() 
        {
            Application.OpenURL("https://www.alverio.com/faq");
        }

        void SetModalTitle(string newTitle)
        {
            title.SetText(newTitle);
        }

        void SetSubtitle(string newSubtitle)
        {
            subtitle.SetText(newSubtitle);
        }
    }
}
