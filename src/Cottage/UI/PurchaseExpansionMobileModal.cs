/*
 * Runs the in-app purchase modal for one expansion on mobile. Initialize subscribes to the store
 * library's static purchase events, points the buy button at the product for the player's
 * currency, and picks the purchase or purchased state from the cached inventory. A success event
 * switches to the purchased state and sets a flag that keeps any later failure event from
 * replacing it; entering the expansion loads the garden scene.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using IAPButton = SIS.ShopItem2D;

namespace Cottage.UI
{
    public class PurchaseExpansionMobileModal : MonoBehaviour, IPurchaseExpansionModal
    {
        [SerializeField]
        Expansion expansion;
        [SerializeField]
        string expansionTitle;
        [SerializeField]
        CanvasGroup cg;
        [SerializeField]
        IAPButton iapButton;
        [SerializeField]
        TMP_Text title;
        [SerializeField]
        TMP_Text subtitle;
        [SerializeField]
        TMP_Text playerIsoCode;
        [SerializeField]
        GameObject purchaseStateParent;
        [SerializeField]
        GameObject pleaseWaitStateParent;
        [SerializeField]
        GameObject purchaseSuccessfulStateParent;
        [SerializeField]
        GameObject purchaseFailedStateParent;
        [SerializeField]
        GameObject pleaseWaitText; 
        /// <summary>
        /// Set only by a success event and never cleared in this class, so once it is true the
        /// failed state cannot be shown again.
        /// </summary>
        bool purchaseSuccessfulFlag;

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

        void OnDestroy()
        {
            // The purchase events are static and would keep calling this modal after it is
            // destroyed, so the handlers are removed here.
            SIS.IAPManager.purchaseSucceededEvent -= HandleSuccessfulPurchase;
            SIS.IAPManager.purchaseFailedEvent -= HandleFailedPurchase;
        }

        void Initialize()
        {
            FadeInModal();
            gameObject.SetActive(true);
            SetupIAPListeners();
            SetupIAPButton(); 

            // The purchased check reads SaveData.userInventory, so it follows the last inventory
            // fetch.
            if (IsExpansionPurchased)
            {
                ShowSuccessfulPurchaseState();
            }
            else
            {
                ShowPurchaseState();
            }

            playerIsoCode.SetText("ISO Code: " + IAP.IAP.Instance.GetPlayerCurrencyISO()); 
        }

        void FadeInModal()
        {
            cg.alpha = 0.0f;
            cg.DOFade(1.0f, 1.0f);
        }

        void SetupIAPListeners()
        {
            SIS.IAPManager.purchaseSucceededEvent += HandleSuccessfulPurchase;
            SIS.IAPManager.purchaseFailedEvent += HandleFailedPurchase;
        }

        void HandleFailedPurchase(string productID)
        {
            ShowFailedPurchaseState();
        }

        void HandleSuccessfulPurchase(string productID)
        {
            // The product id is not used; any successful purchase event moves the modal to its
            // purchased state.
            Debug.Log("OnHandleSuccessfulPurchase..."); 
            purchaseSuccessfulFlag = true;
            ShowSuccessfulPurchaseState();
        }

        public void ShowPleaseWaitState() 
        {
            ClearStates();
            SetModalTitle(expansionTitle);
            SetSubtitle("Expansion Pack");
            pleaseWaitStateParent.SetActive(true);
        }

        public void ShowPurchaseState()
        {
            ClearStates();
            SetModalTitle(expansionTitle);
            SetSubtitle("Expansion Pack");
            SetupIAPButton();
            purchaseStateParent.SetActive(true);
            // Hides the wait text and shows the buy button each time the purchase state is
            // entered.
            pleaseWaitText.SetActive(false);
            iapButton.buyButton.SetActive(true);
        }

        void SetupIAPButton()
        {
            // The code from the base product's metadata is upper-cased and mapped: "eur" becomes
            // EUR and selects eurProductID, while an unlisted code such as "JPY" falls back to USD
            // and the general product.
            CurrencyISO currentISO = IAP.IAP.Instance.MapISOStringToSupportedISO(IAP.IAP.Instance.GetPlayerCurrencyISO()); 
            SetIAPButtonProductID(currentISO);
            // The price text comes from GetLocalPriceOfIAP, which reads the base expansion
            // product's localized price whichever product id was set above.
            SetIAPButtonText("Continue to buy for " + IAP.IAP.Instance.GetLocalPriceOfIAP(iapButton.productID));
        }

        void ShowSuccessfulPurchaseState()
        {
            ClearStates();
            SetModalTitle(expansionTitle);
            SetSubtitle("Expansion Pack Purchased!");
            purchaseSuccessfulStateParent.SetActive(true);
        }

        void ShowFailedPurchaseState()
        {
            // Keeps a success that is already shown from being replaced by a failure event.
            if (purchaseSuccessfulFlag)
            {
                return; 
            }
            ClearStates();
            SetModalTitle("Could not purchase " + expansionTitle);
            SetSubtitle("");
            purchaseFailedStateParent.SetActive(true);
        }

        void ClearStates()
        {
            purchaseStateParent.SetActive(false);
            pleaseWaitStateParent.SetActive(false);
            purchaseSuccessfulStateParent.SetActive(false);
            // The four state parents are switched off so that the caller can turn on exactly one.
            purchaseFailedStateParent.SetActive(false);
        }

        public void OnEnterExpansionClicked()
        {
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

        public void LoadGarden()
        {
            LoaderSettings loaderSettings = new LoaderSettings()
            {
                loaderPreset = LoaderPreset.COTTAGE,
                nextScenes = new string[] { "SummerGarden" },
                sceneDependentLoad = false
            };
            LoaderManager.instance.Load(loaderSettings);
        }

        void SetModalTitle(string newTitle)
        {
            title.SetText(newTitle);
        }

        void SetSubtitle(string newSubtitle)
        {
            subtitle.SetText(newSubtitle);
        }

        void SetIAPButtonText(string text)
        {
            // The lookup includes inactive children, so the label is found even while it is
            // hidden.
            iapButton.buyButton.GetComponentInChildren<TMP_Text>(true).text = text; 
        }

        void SetIAPButtonProductID(CurrencyISO currencyIsoCode)
        {
            // Needs a BuyExpansionIAPButton on the same object as the shop item; that component
            // sets productID and refreshes the item.
            iapButton.GetComponent<BuyExpansionIAPButton>().SetButtonBasedOnIso(currencyIsoCode); 
        }
    }
}
