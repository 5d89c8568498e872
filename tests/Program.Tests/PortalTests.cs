using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cottage;
using Cottage.IAP;
using Cottage.UI;
using PlayFab;
using PlayFab.ClientModels;
using SIS;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class PortalTests : EngineTest
    {
        const string GardenProduct = "com.alverio.cottage.garden.general.products.3526010";
        const string Key = "garden_entitlement_key";

        Portal portal;
        IAP iap;
        PurchaseExpansionMobileModal mobile;

        static void Set(object o, string field, object value) =>
            o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);
        static T Get<T>(object o, string field) =>
            (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);

        /// <summary>A logged-in player, the store prefab and the portal scene: IAP with the mobile
        /// purchase modal (inactive until shown), the portal and its expansion buttons.</summary>
        void PortalScene(string lastEntered = null)
        {
            Persistent();
            if (lastEntered != null) PlayerPrefs.SetString("LastEnteredExpansion", lastEntered);
            PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = "player", CreateAccount = true }, null, null);
            EngineHost.RunFrame();
            SaveData.userInventory = new List<ItemInstance>();
            var store = Make<IAPManager>(m => m.products.Add(new IAPProduct { ID = GardenProduct, localizedPriceString = "$4.99" }));
            store.Initialize();
            mobile = Make<PurchaseExpansionMobileModal>(m =>
            {
                Set(m, "expansion", Expansion.Garden);
                Set(m, "expansionTitle", "Garden");
                var shop = Get<ShopItem2D>(m, "iapButton");
                shop.buyButton = new GameObject("buy");
                new GameObject("label").AddComponent<TextMeshProUGUI>().transform.SetParent(shop.buyButton.transform);
                var pick = shop.gameObject.AddComponent<BuyExpansionIAPButton>();
                Set(pick, "shopItem", shop);
                Set(pick, "generalProductID", GardenProduct);
                Set(pick, "eurProductID", "garden.eur");
            });
            mobile.gameObject.SetActive(false);
            iap = Make<IAP>(i => i.mobileFlowParent = mobile.gameObject);
            portal = Make<Portal>(p =>
            {
                p.cottageAssetLabelReference = new AssetLabelReference { labelString = "cottage" };
                p.gardenAssetLabelReference = new AssetLabelReference { labelString = "garden" };
                p.gameObject.AddComponent<PortalExpansionSwitchSettings>().animationDuration = 0.5f;
            });
            Make<ExpansionButtons>(null, portal.transform);
        }

        Button Thumb(string name) => Get<Button>(portal.GetComponentInChildren<ExpansionButtons>(), name);
        bool Loaded(string scene) => EngineHost.RunUntil(() => SceneManager.loadedSceneNames.Contains(scene));
        bool HasKey => PlayFabServer.Player("player").Inventory.Any(i => i.ItemId == Key);

        [Fact]
        public void PortalOpensOnLastEnteredExpansionAndEntersTheCottage()
        {
            PortalScene("garden");
            EngineHost.RunFrames(3);
            Assert.True(portal.BuyExpansionButton.gameObject.activeSelf);
            Assert.False(portal.EnterSceneButton.gameObject.activeSelf);
            Thumb("cottage").onClick.Invoke();
            Assert.False(portal.BuyExpansionButton.gameObject.activeSelf);
            Assert.True(portal.EnterSceneButton.gameObject.activeSelf && portal.EnterSceneButton.interactable);
            portal.EnterSceneButton.onClick.Invoke();
            Assert.True(Loaded("HomeExterior"));
            Assert.Equal("cottage", PlayerPrefs.GetString("LastEnteredExpansion"));
            Assert.Empty(EngineHost.exceptions);
        }

        [Fact]
        public void MobilePurchaseFailsUnpaidAndAfterTheStoreReportsItTheKeyOpensTheGarden()
        {
            PortalScene();
            EngineHost.RunFrames(2);
            Thumb("garden").onClick.Invoke();
            Assert.True(EngineHost.RunUntil(() => portal.BuyExpansionButton.gameObject.activeSelf));
            portal.BuyExpansionButton.onClick.Invoke();
            EngineHost.RunFrame();
            var shop = Get<ShopItem2D>(mobile, "iapButton");
            Assert.Equal(GardenProduct, shop.productID);
            Assert.Equal("Continue to buy for $4.99", shop.buyButton.GetComponentInChildren<TMP_Text>(true).text);
            shop.Purchase();
            Assert.True(EngineHost.RunUntil(() => Get<GameObject>(mobile, "purchaseFailedStateParent").activeSelf));
            Assert.False(HasKey);

            IAPManager.SimulatePurchase(shop.productID);
            Assert.True(Get<GameObject>(mobile, "purchaseSuccessfulStateParent").activeSelf);
            EngineHost.RunFrames(70);
            Assert.False(HasKey);
            Thumb("garden").onClick.Invoke();
            Assert.True(EngineHost.RunUntil(() => portal.EnterSceneButtonText.text == "Loading..."));
            Assert.True(HasKey);
            Assert.True(EngineHost.RunUntil(() => portal.loadingProgress.text.StartsWith("Loading:")));
            Assert.True(EngineHost.RunUntil(() => portal.EnterSceneButton.interactable));
            Assert.False(portal.BuyExpansionButton.gameObject.activeSelf);
            portal.EnterSceneButton.onClick.Invoke();
            Assert.True(Loaded("SummerGarden"));
            Assert.Empty(EngineHost.exceptions);
        }
    }
}
