// Stand-in for the SIS in-app purchase library (IAPManager, DBManager, ShopItem2D). The store
// answers unpaid: a purchase fails. Only a test's own call to
// IAPManager.SimulatePurchase makes a product purchased.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

namespace SIS
{
    /// <summary>A product the stand-in store sells, as the IAP prefab's settings list it.</summary>
    [Serializable]
    public class IAPProduct
    {
        public string ID;
        public string isoCurrencyCode = "USD";
        public string localizedPriceString;
    }

    public class IAPManager : MonoBehaviour
    {
        static IAPManager instance;
        public static IStoreController controller;
        public static event Action<string> purchaseSucceededEvent;
        public static event Action<string> purchaseFailedEvent;
        public static event Action<bool> restoreTransactionsFinishedEvent;

        public List<IAPProduct> products = new List<IAPProduct>();

        class StoreController : IStoreController
        {
            public ProductCollection products { get; set; }
        }

        void Awake()
        {
            if (instance == null) instance = this;
        }

        public static IAPManager GetInstance() => instance;

        public void Initialize()
        {
            var list = products.Select(p => new Product(p.ID, new ProductMetadata(p.localizedPriceString, p.isoCurrencyCode))).ToList();
            controller = new StoreController { products = new ProductCollection(list) };
        }

        /// <summary>Starts a purchase; the stand-in store answers unpaid on the next frame.</summary>
        public static void PurchaseProduct(string productId)
        {
            EngineHost.Post(() => purchaseFailedEvent?.Invoke(productId));
        }

        /// <summary>What a restore button calls: the store restores what it already reports purchased
        /// and answers on the next frame that the restore finished.</summary>
        public static void RestoreTransactions()
        {
            EngineHost.Post(() => restoreTransactionsFinishedEvent?.Invoke(true));
        }

        /// <summary>TEST ONLY: the store reports the product purchased. Nothing in the game calls it.</summary>
        public static void SimulatePurchase(string productId)
        {
            DBManager.purchased.Add(productId);
            purchaseSucceededEvent?.Invoke(productId);
        }
    }

    public static class DBManager
    {
        internal static readonly HashSet<string> purchased = new HashSet<string>();
        public static bool IsPurchased(string id) => purchased.Contains(id);
    }

    public class ShopItem2D : MonoBehaviour
    {
        public string productID;
        public GameObject buyButton;

        /// <summary>What the buy button's click calls.</summary>
        public void Purchase() => IAPManager.PurchaseProduct(productID);

        public void Refresh()
        {
            if (buyButton != null) buyButton.SetActive(!DBManager.IsPurchased(productID));
        }
    }
}
