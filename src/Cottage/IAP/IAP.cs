using Cottage.UI;
using PlayFab.ClientModels;
using UnityEngine;

namespace Cottage.IAP
{
    public class IAP : MonoBehaviour
    {
        public GameObject mobileFlowParent;
        public GameObject desktopFlowParent;
        public GameObject restoreTransactionsModal; 

        static IAP _instance;
        public static IAP Instance { get { return _instance; } }


        const string baseExpansionId = "com.alverio.cottage.garden.general.products.3526010";

        void Awake()
        {
            SingletonSetup();
            SIS.IAPManager.restoreTransactionsFinishedEvent += OnRestorePurchasesFinished;
        }

        void OnDestroy()
        {
            SIS.IAPManager.restoreTransactionsFinishedEvent -= OnRestorePurchasesFinished;
        }

        private void SingletonSetup()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
        }

        public void BeginPurchaseFlow(Expansion e)
        {
            GameObject purchaseFlow = mobileFlowParent; 
#if UNITY_STANDALONE
            purchaseFlow = desktopFlowParent; 
#endif

            switch (e)
            {
                case Expansion.Garden:
                    purchaseFlow.GetComponent<IPurchaseExpansionModal>().ShowModal();
                    break;

                case Expansion.Kitchen:
                    purchaseFlow.GetComponent<IPurchaseExpansionModal>().ShowModal(); 
                    break;

            }
        }

        public string GetPlayerCurrencyISO()
        {
            return SIS.IAPManager.controller.products.WithID(baseExpansionId).metadata.isoCurrencyCode;
        }

        public CurrencyISO MapISOStringToSupportedISO(string iso)
        {
            switch (iso.ToUpper())
            {
                case "USD": return CurrencyISO.USD;

                case "GBP": return CurrencyISO.GBP; 

                case "EUR": return CurrencyISO.EUR; 

                case "CAD": return CurrencyISO.CAD; 

                case "AUD": return CurrencyISO.AUD; 

                default: return CurrencyISO.USD; 
            }
        }

        public string GetLocalPriceOfIAP(string productID)
        {
            return SIS.IAPManager.controller.products.WithID(baseExpansionId).metadata.localizedPriceString; 
        }

        public string GetExpansionItemId(Expansion expansion)
        {
            return baseExpansionId; 
        }


        public bool IsExpansionPurchased(Expansion expansion)
        {
             string itemIDString = "garden_entitlement_key"; 
             return InventoryContainsItemWithId(itemIDString);
        }

        private bool InventoryContainsItemWithId(string id)
        {
            foreach (ItemInstance item in SaveData.userInventory)
            {
                if (item.ItemId == id)
                {
                    return true;
                }
            }

            return false;
        }

        public void SyncPlayfabItemsWithReceipts(System.Action<Expansion> onSuccessCallback = null)
        {
            if (SIS.DBManager.IsPurchased(baseExpansionId))
            {
                if (onSuccessCallback != null)
                {
                    PlayfabUtils.RestoreExpansionEntitlementKey(Expansion.Garden,
                        success =>
                        {
                            onSuccessCallback(Expansion.Garden);
                        }); 
                }
                else
                {
                    PlayfabUtils.RestoreExpansionEntitlementKey(Expansion.Garden);
                }
            }
            else
            {
                if (onSuccessCallback != null)
                {
                    onSuccessCallback(Expansion.Garden);
                }
            }
        }

        void OnRestorePurchasesFinished(bool success)
        {
            if (success)
            {
                if (restoreTransactionsModal != null)
                {
                    restoreTransactionsModal.GetComponent<IPurchaseExpansionModal>().ShowModal(); 
                }
                SyncPlayfabItemsWithReceipts();
            }
        }
    }
}
