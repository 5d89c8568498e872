using System.Collections.Generic;
using System.Linq;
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
        const string Key = "garden_entitlement_key";
        const string Throttle = "GreetingCardBonusCheckTimeoutTimestamp";

        Portal portal;
        PurchaseExpansionMobileModal mobile;
        PurchaseExpansionDesktopModal desktop;
        RestoreTransactionsModal restore;

        /// <summary>A logged-in player, the store prefab and the portal scene: IAP with the mobile and
        /// desktop purchase and restore modals (inactive until shown), the portal and its expansion buttons.</summary>
        void PortalScene(string lastEntered = null, System.Action<Portal> setup = null)
        {
            Persistent();
            if (lastEntered != null) PlayerPrefs.SetString("LastEnteredExpansion", lastEntered);
            LoggedIn("player");
            EngineHost.RunFrame();
            SaveData.userInventory = new List<ItemInstance>();
            var iap = Make<IAP>();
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
            });
            mobile.gameObject.SetActive(false);
            desktop = Make<PurchaseExpansionDesktopModal>(m => Set(m, "expansion", Expansion.Garden));
            desktop.gameObject.SetActive(false);
            restore = Make<RestoreTransactionsModal>();
            restore.gameObject.SetActive(false);
            (iap.mobileFlowParent, iap.desktopFlowParent, iap.restoreTransactionsModal) = (mobile.gameObject, desktop.gameObject, restore.gameObject);
            Make<IAPManager>(m => m.products.Add(new IAPProduct { ID = GardenProduct, localizedPriceString = "$4.99" })).Initialize();
            portal = Make<Portal>(p =>
            {
                p.cottageAssetLabelReference = new AssetLabelReference { labelString = "cottage" };
                p.gardenAssetLabelReference = new AssetLabelReference { labelString = "garden" };
                p.gameObject.AddComponent<PortalExpansionSwitchSettings>().animationDuration = 0.5f;
                setup?.Invoke(p);
            });
            Make<ExpansionButtons>(null, portal.transform);
        }

        static string GardenProduct => IAP.Instance.GetExpansionItemId(Expansion.Garden);
        Button Thumb(string name) => Get<Button>(portal.GetComponentInChildren<ExpansionButtons>(), name);
        bool Loaded(string scene) => EngineHost.RunUntil(() => SceneManager.loadedSceneNames.Contains(scene));
        bool HasKey => PlayFabServer.Player("player").Inventory.Any(i => i.ItemId == Key);

        /// <summary>Picks the garden in the portal and presses Buy.</summary>
        void Buy()
        {
            EngineHost.RunFrames(2);
            Thumb("garden").onClick.Invoke();
            Assert.True(EngineHost.RunUntil(() => portal.BuyExpansionButton.gameObject.activeSelf));
            portal.BuyExpansionButton.onClick.Invoke();
            EngineHost.RunFrame();
        }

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

#if !UNITY_STANDALONE
        [Fact]
        public void MobilePurchaseFailsUnpaidAndAfterTheStoreReportsItTheKeyOpensTheGarden()
        {
            PortalScene();
            Buy();
            Assert.False(desktop.gameObject.activeSelf);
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

#else
        [Fact]
        public void DesktopBuyOpensTheWebShopModalThatChecksTheInventory()
        {
            PortalScene();
            Buy();
            bool Showing(string state) => Get<GameObject>(desktop, state).activeSelf;
            Assert.False(mobile.gameObject.activeSelf);
            Assert.True(desktop.gameObject.activeSelf && Showing("purchaseStateParent"));
            desktop.OnPurchaseExpansionButtonClicked();
            Assert.EndsWith("/summergarden", Application.openedURLs.Single());
            desktop.OnCheckPurchaseClicked();
            Assert.True(EngineHost.RunUntil(() => Showing("purchaseFailedStateParent")));
            desktop.OnRetryClicked();
            Assert.True(Showing("purchaseStateParent") && !Showing("purchaseFailedStateParent"));
            desktop.OnActivatePurchaseClicked();
            Assert.True(EngineHost.RunUntil(() => Showing("delayedPurchaseStateParent")));
            desktop.OnCustomerServiceButtonClicked();
            Assert.EndsWith("/faq", Application.openedURLs.Last());
            Assert.DoesNotContain("SummerGarden", SceneManager.loadedSceneNames);
            Assert.Empty(EngineHost.exceptions);
        }

#endif

        [Fact]
        public void RestoringPurchasesGrantsTheKeyOnlyForWhatTheStoreReports()
        {
            PortalScene();
            EngineHost.RunFrames(2);
            var label = Get<GameObject>(portal.GetComponentInChildren<ExpansionButtons>(), "gardenPurchasedLabel");
            label.SetActive(false);
            IAPManager.RestoreTransactions();
            EngineHost.RunFrames(80);
            Assert.True(restore.gameObject.activeSelf);
            Assert.False(HasKey || label.activeSelf);

            IAPManager.SimulatePurchase(GardenProduct);
            EngineHost.RunFrames(80);
            Assert.False(HasKey || label.activeSelf);
            IAPManager.RestoreTransactions();
            EngineHost.RunFrames(80);
            Assert.True(HasKey && label.activeSelf);
            Assert.Equal(1f, Get<CanvasGroup>(restore, "cg").alpha);

            // A restore whose inventory refresh fails (the session is gone) tells its caller, with no popup.
            PlayFabClientAPI.ResetState();
            var popup = GlobalPopUpWindows.instance.modalPopup.window.gameObject;
            popup.SetActive(false); // the prefab holds it closed
            PlayFabError failed = null;
            PlayfabUtils.RestoreExpansionEntitlementKey(Expansion.Garden, null, null, e => failed = e, PlayfabUtils.PlayfabErrorResponseType.NoModal);
            EngineHost.RunFrames(2);
            Assert.Equal(PlayFabErrorCode.NotAuthenticated, failed?.Error);
            Assert.False(popup.activeSelf);
            Assert.Empty(EngineHost.exceptions);
        }

        [Fact]
        public async System.Threading.Tasks.Task GreetingCardBonusAsksTheCardServiceThenTheCloudScriptAndThrottles()
        {
            var cards = StartCardService();
            var user = cards.AddUser("ann@example.com", "Secret123", "Ann", "Lee");
            var reply = await new System.Net.Http.HttpClient().PostAsync(cards.BaseUrl + "/oauth?client_id=c",
                new System.Net.Http.FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = user.Email, ["password"] = user.Password }));
            PlayerPrefs.SetString("OauthToken", Newtonsoft.Json.Linq.JObject.Parse(await reply.Content.ReadAsStringAsync())["access_token"].ToString());
            PlayerPrefs.SetString("CustomID", user.CustomId);
            PlayFabSettings.TitleId = LoginConfig.StageTitleID;
            PortalScene();
            var data = PlayFabServer.Player("player").ReadOnlyData;
            Assert.True(EngineHost.RunUntil(() => PlayerPrefs.HasKey(Throttle)));
            Assert.Equal(user.Id.ToString(), data["JanusUserID"]);
            Assert.Equal(user.Id.ToString(), PlayerPrefs.GetString("JANUSUserID"));

            data.Clear();
            portal.StartCoroutine(PortalECardCheck.GreetingCardBonusCheck());
            EngineHost.RunFrames(10);
            Assert.Empty(data);
            PlayerPrefs.SetString(Throttle, System.DateTime.Now.AddMinutes(-1).ToString());
            portal.StartCoroutine(PortalECardCheck.GreetingCardBonusCheck());
            Assert.True(EngineHost.RunUntil(() => data.ContainsKey("JanusUserID")));
            Assert.Empty(EngineHost.exceptions);
        }

        [Fact]
        public void AnonymousHandheldPlayerGetsTheSignUpButtonAndPortalButtonReturns()
        {
            SystemInfo.deviceType = DeviceType.Handheld;
            PlayerPrefs.SetInt("SignedInWithDeviceID", 1);
            PortalScene(null, p =>
            {
                p.SignUpButton.gameObject.SetActive(false);
                p.SignUpPanel.SetActive(false);
                p.SignUpButton.onClick.AddListener(p.SignUp);
            });
            EngineHost.RunFrame();
            Assert.True(portal.SignUpButton.gameObject.activeSelf);
            portal.SignUpButton.onClick.Invoke();
            Assert.True(portal.SignUpPanel.activeSelf);

            var back = Make<Button>(b => b.gameObject.AddComponent<PortalButton>());
            EngineHost.RunFrame();
            back.onClick.Invoke();
            Assert.True(Loaded("Portal"));
            Assert.Empty(EngineHost.exceptions);
        }
    }
}
