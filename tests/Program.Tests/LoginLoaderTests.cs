/*
 * Exercises the login flow end to end: the login scene, the anonymous player's upgrade to a
 * member, the loader that fills player data, PlayFab error modals and the display-name menu. Each
 * test works against PlayFabServer and, where needed, the card service from StartCardService. The
 * constructor subscribes to the two events every test checks and records their names in order in
 * `seen`. `Loaded` waits on that record. Several tests set `Application.internetReachability` to
 * NotReachable for a single click and then restore it, to check the offline path without stalling
 * the rest of the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using PlayFab;
using PlayFab.ClientModels;
using SIS;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Every test gets a fresh instance, so `seen` and the listeners attached in the constructor
    /// start empty each time.
    /// </summary>
    public class LoginLoaderTests : EngineTest
    {
        /// <summary>
        /// Names of the watched events in arrival order, duplicates kept, so tests can assert both
        /// order and count.
        /// </summary>
        readonly List<string> seen = new List<string>();
        EventManager events;
        GlobalPopUpWindows popups;
        LoaderManager loader;

        public LoginLoaderTests()
        {
            // Failed PlayFab calls must open their modal, because several tests detect a failure
            // only by the modal window becoming active.
            PlayfabUtils.EnableModalWindowOnError = true; // as the game starts
            (events, popups, loader) = Persistent();
            // The tests decide that a modal opened by checking `activeSelf`, so both windows must
            // start inactive or the checks would pass immediately.
            popups.modalPopup.window.gameObject.SetActive(false); // the prefab holds them closed
            popups.modalTwoOptionPopup.window.gameObject.SetActive(false);
            // The foreach variable is fresh for each iteration, so each lambda records its own
            // event name.
            foreach (var name in new[] { "onLoginSuccessful", "onLoadingComplete" })
                events.AddEventListener(name, _ => seen.Add(name));
        }

        /// <summary>The login scene: the manager, its status texts and the environment dropdown wired as the scene wires them, and the IAP prefab.</summary>
        static LoginManager LoginScene()
        {
            // Created before the login manager; the first test clears `IAPManager.controller` and
            // then expects a successful login to have set it.
            Make<IAPManager>();
            return Make<LoginManager>(l =>
            {
                l.loginStatus.AddComponent<TextMeshProUGUI>();
                l.registerStatus.AddComponent<TextMeshProUGUI>();
                var env = l.enviromentDropdown.AddComponent<Dropdown>();
                // Changing the dropdown's value reaches the manager the same way a player's pick
                // would; the dev-title test relies on this to switch the PlayFab title.
                env.onValueChanged.AddListener(_ => l.onEnviromentValueChanged(env));
                l.loginButton.onClick.AddListener(l.Login);
                l.registerButton.onClick.AddListener(l.Register);
                // Every page starts hidden, so whichever page is active after the first frame is
                // the one the manager chose.
                foreach (var page in new[] { l.loginForm, l.loadingLoginPage, l.tryAgainPage, l.mobileAnonInitialPage, l.mobileAnonPlayNoticePage, l.mobileAnonLoadingLoginPage, l.mobileAnonErrorPage })
                    page.SetActive(false);
            });
        }

        /// <summary>
        /// Tests call this before a retry; after it, a login with that custom ID succeeds and the
        /// returned ID matches the PlayFab player.
        /// </summary>
        static string PlayFabPlayerFor(string customId)
        {
            return LoggedIn(customId).PlayFabId;
        }

        /// <summary>
        /// True once `onLoadingComplete` has fired exactly `times` times; after one load,
        /// `Loaded(2)` waits for a second, and it fails if the count overshoots.
        /// </summary>
        bool Loaded(int times = 1) => EngineHost.RunUntil(() => seen.Count(s => s == "onLoadingComplete") == times);

        /// <summary>
        /// Reads through the TMP_Text base class, which covers the TextMeshProUGUI components added
        /// in LoginScene.
        /// </summary>
        static string Status(GameObject status) => status.GetComponent<TMP_Text>().text;

        [Fact]
        public void SignInWithCardServiceLogsIntoPlayFabAndLoadsThePortal()
        {
            var user = StartCardService().AddUser("ann@example.com", "Secret12", "Ann", "Lee");
            string playFabId = PlayFabServer.Player(user.CustomId).PlayFabId; // the service's account for the member
            // Cleared so the check near the end proves the login path created the IAP controller.
            IAPManager.controller = null;
            var login = LoginScene();
            EngineHost.RunFrame();
            Assert.True(login.loginForm.activeSelf);
            login.CheckLoginButton();
            // With empty email and password fields, the button stays disabled.
            Assert.False(login.loginButton.interactable);
            login.emailTextInput.text = user.Email;
            login.passwordTextInput.text = "Secret12";
            Application.internetReachability = NetworkReachability.NotReachable;
            // The offline check happens during the click itself, so reachability can be restored
            // on the very next line.
            login.loginButton.onClick.Invoke();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Assert.True(popups.modalPopup.window.gameObject.activeSelf && login.loginButton.interactable && login.emailTextInput.interactable); // offline: the form is usable again
            login.passwordTextInput.text = "Wrong123";
            login.loginButton.onClick.Invoke();
            // The button becoming interactable again marks the end of the rejected request.
            Assert.True(EngineHost.RunUntil(() => login.loginButton.interactable));
            Assert.Equal("Incorrect email or password. Please try again.", Status(login.loginStatus));
            login.passwordTextInput.text = "Secret12";
            login.loginButton.onClick.Invoke();
            Assert.True(Loaded());
            // The two events arrive exactly once and in this order, so the earlier offline and
            // wrong-password attempts fired neither.
            Assert.Equal(new[] { "onLoginSuccessful", "onLoadingComplete" }, seen);
            // The saved CustomID is the card service's ID for the member, and the session belongs
            // to the PlayFab player created for it.
            Assert.Equal((user.CustomId, playFabId), (PlayerPrefs.GetString("CustomID"), SaveData.playFabID));
            Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("OauthToken")));
            Assert.NotNull(IAPManager.controller);
            Assert.Equal("Portal", SceneManager.GetActiveScene().name);
            Assert.Empty(EngineHost.exceptions);
        }

        [Fact]
        public void RegisterChecksTheFormThenSignsIn()
        {
            var cards = StartCardService();
            var login = LoginScene();
            EngineHost.RunFrame();
            login.GoToRegisterPage();
            // A placeholder comes first, then the pinned countries in a fixed order.
            Assert.Equal(new[] { "Select country", "USA", "UNITED KINGDOM", "CANADA" }, login.countryCodeDropdown.options.Take(4).Select(o => o.text));
            login.registerFirstNameInput.text = "Bea";
            login.registerLastNameInput.text = "Moss";
            login.registerEmailInput.text = "bea@example.com";
            login.registerPasswordInput.text = "password";
            // A country file in alphabetical order: USA and UK are pinned above the rest, so the dropdown's order is not the list's.
            LoginCountryCodeLookup.countryCodeListings.Sort((a, b) => string.CompareOrdinal(a.countryName, b.countryName));
            // Rebuilds the dropdown from the re-sorted list through reflection, so the method name
            // must match exactly; index 2 must still be UNITED KINGDOM afterwards.
            typeof(LoginManager).GetMethod("SetupCountryCodeDropdown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(login, null);
            login.countryCodeDropdown.value = 2;
            login.ageToggle.isOn = login.policyToggle.isOn = true;
            login.CheckRegisterButton();
            Assert.True(login.registerButton.interactable);
            Application.internetReachability = NetworkReachability.NotReachable;
            login.registerButton.onClick.Invoke();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Assert.True(popups.modalPopup.window.gameObject.activeSelf && login.registerButton.interactable && login.registerEmailInput.interactable); // offline: the form is usable again
            // Read back after the offline click; it holds the selected country's name as it will
            // be sent.
            Assert.Equal("UNITED KINGDOM", Get<string>(login, "countryCode")); // what Register sends
            login.registerButton.onClick.Invoke();
            // Two frames let the local password check run; no request reaches the card service, so
            // no user appears.
            EngineHost.RunFrames(2);
            Assert.True(login.RegisterPasswordError.activeSelf);
            Assert.StartsWith("Password must be at least 8 characters", Status(login.registerStatus));
            Assert.Empty(cards.Users);

            // This password passes the check, and exactly one member is created.
            login.registerPasswordInput.text = "Passw0rd";
            login.registerButton.onClick.Invoke();
            Assert.True(EngineHost.RunUntil(() => cards.Users.Count == 1));
            var user = cards.Users[0];
            Assert.Equal(("Bea", "Moss", "Passw0rd"), (user.FirstName, user.LastName, user.Password));
            Assert.True(Loaded());
            Assert.Equal(user.CustomId, PlayerPrefs.GetString("CustomID"));
        }

        [Fact]
        public void DevTitleLogsInWithAHashOfTheCredentialsAndCreatesTheAccount()
        {
            var login = LoginScene();
            EngineHost.RunFrame();
            // Index 0 selects the dev environment through the listener attached in LoginScene,
            // which switches PlayFabSettings.TitleId.
            login.enviromentDropdown.GetComponent<Dropdown>().value = 0;
            Assert.Equal(LoginConfig.DevTitleID, PlayFabSettings.TitleId);
            login.Register();
            // Registration is refused on the dev title before any request is made.
            Assert.Equal("Registration is not supported on current environment", Status(login.registerStatus));
            login.emailTextInput.text = "dev@example.com";
            login.passwordTextInput.text = "pw";
            login.loginButton.onClick.Invoke();
            Assert.True(Loaded());
            string hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("dev@example.compw"))).ToLowerInvariant();
            Assert.Equal(PlayFabServer.Player(hash).PlayFabId, SaveData.playFabID);
            // Both the custom ID and the title it belongs to are saved for the next start.
            Assert.Equal((hash, LoginConfig.DevTitleID), (PlayerPrefs.GetString("CustomID"), PlayerPrefs.GetString("TitleID")));
        }

        [Fact]
        public void SavedCustomIdLogsInAtStartAndAFailureOffersTryAgain()
        {
            // With a saved CustomID, the scene skips the form and logs in on its first frame.
            PlayerPrefs.SetString("CustomID", "saved-id");
            var login = LoginScene();
            EngineHost.RunFrame();
            Assert.True(login.loadingLoginPage.activeSelf);
            // No PlayFab player exists yet for "saved-id", so the login fails and opens the
            // two-option error modal.
            Assert.True(EngineHost.RunUntil(() => popups.modalTwoOptionPopup.window.gameObject.activeSelf));
            popups.modalTwoOptionPopup.rightButton.onClick.Invoke(); // Cancel
            // Cancelling swaps the loading page for the try-again page.
            Assert.True(login.tryAgainPage.activeSelf && !login.loadingLoginPage.activeSelf);
            string playFabId = PlayFabPlayerFor("saved-id");
            // The player now exists, so the retry uses the saved ID and completes the load.
            login.TryPlayerPrefLoadAgain();
            Assert.True(Loaded());
            Assert.Equal(playFabId, SaveData.playFabID);
        }

        [Fact]
        public void HandheldPlaysAnonymouslyWithItsDeviceIdAndComesBackTheSameWay()
        {
            SystemInfo.deviceType = DeviceType.Handheld;
            // The device ID becomes the custom ID for the anonymous login.
            SystemInfo.deviceUniqueIdentifier = "device-7";
            var login = LoginScene();
            EngineHost.RunFrame();
            Assert.True(login.mobileAnonInitialPage.activeSelf);
            login.GoToAnonPlayPage();
            login.AnonLogin();
            Assert.True(Loaded());
            string playFabId = PlayFabServer.Player("device-7").PlayFabId;
            Assert.Equal(playFabId, SaveData.playFabID);
            // Remembers that this device signed in with its device ID.
            Assert.Equal(1, PlayerPrefs.GetInt("SignedInWithDeviceID"));

            // A fresh login scene with no session must log in again from the saved flag alone,
            // without any page being used; this makes the second completed load.
            SaveData.playFabID = null;
            LoginScene();
            Assert.True(Loaded(2));
            Assert.Equal(playFabId, SaveData.playFabID);
            Assert.Empty(EngineHost.exceptions);
        }
        /// <summary>An anonymous player in the portal, with coins of its own: the device's PlayFab session and the sign-up panel.</summary>
        static (string anonId, AnonUserFlowManager flow) AnonPortal()
        {
            PlayFabSettings.TitleId = LoginConfig.ProdTitleID; // as the login scene left it
            // Creates the device's account if needed and keeps its ID and session ticket in
            // SaveData; the frame lets the callback run before the player's currency is set.
            PlayfabUtils.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = "device-9", CreateAccount = true },
                r => (SaveData.playFabID, SaveData.playerSessionTicket) = (r.PlayFabId, r.SessionTicket));
            EngineHost.RunFrame();
            // Coins the member must keep after linking, proving the progress carries over.
            PlayFabServer.Player("device-9").VirtualCurrency["CC"] = 730;
            PlayerPrefs.SetInt("SignedInWithDeviceID", 1);
            // The button is wired as the scene would wire it, so CheckEmail can press it.
            return (SaveData.playFabID, Make<AnonUserFlowManager>(f => f.checkEmailStatusButton.onClick.AddListener(f.GetEmailDetails)));
        }

        /// <summary>
        /// Opens the sign-up page, submits the email, and waits until the expected page shows and
        /// the sign-up page has closed; returns false on timeout.
        /// </summary>
        static bool CheckEmail(AnonUserFlowManager flow, string email, GameObject page)
        {
            flow.GoToSignUpPage();
            flow.emailDetailsTextInput.text = email;
            flow.checkEmailStatusButton.onClick.Invoke();
            return EngineHost.RunUntil(() => page.activeSelf && !flow.signupPage.activeSelf);
        }

        [Fact]
        public void AnonymousPlayerSignsInAsAMemberWithItsSessionTicket()
        {
            var cards = StartCardService();
            var member = cards.AddUser("cy@example.com", "Secret12", "Cy", "Oak");
            // A member who already has a PlayFab ID sends the check to CSPage, which shows the
            // anonymous player's ID.
            cards.AddUser("dee@example.com", "Secret12", "Dee", "Ash").PlayFabId = "LINKED";
            var (anonId, flow) = AnonPortal();
            Assert.True(CheckEmail(flow, "dee@example.com", flow.CSPage));
            Assert.Equal("Playfab ID: " + anonId, flow.playfabIdText.text);
            // An unlinked member goes to the login page with the email filled in.
            Assert.True(CheckEmail(flow, member.Email, flow.loginPage) && !flow.CSPage.activeSelf);
            Assert.Equal(member.Email, flow.emailTextInput.text);
            flow.passwordTextInput.text = "Secret12";
            Application.internetReachability = NetworkReachability.NotReachable;
            flow.Login();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Assert.True(popups.modalPopup.window.gameObject.activeSelf && flow.loginButton.interactable && flow.passwordTextInput.interactable); // offline: the form is usable again
            string oauth = LoginConfig.productionLoginRequest;
            // A free port with nothing listening makes the OAuth request fail; both URLs are
            // replaced so either environment fails the same way.
            LoginConfig.stageLoginRequest = LoginConfig.productionLoginRequest = "http://127.0.0.1:" + FreePort() + "/simple/oauth?client_id="; // the service can't be reached
            flow.Login();
            Assert.True(EngineHost.RunUntil(() => flow.loginButton.interactable));
            // Restored before the assertion so the following logins reach the service.
            LoginConfig.stageLoginRequest = LoginConfig.productionLoginRequest = oauth;
            Assert.StartsWith("Sorry, an error occurred.", flow.loginStatusText.text);
            var lost = cards.AddUser("fay@example.com", "Secret12", "Fay", "Yew");
            (lost.CustomId, lost.PlayFabId) = ("gone", "LINKED"); // a member whose PlayFab player is gone
            flow.emailTextInput.text = lost.Email;
            flow.Login();
            // The member's custom ID "gone" has no PlayFab player, so the PlayFab login fails and
            // opens the retry/cancel modal.
            Assert.True(EngineHost.RunUntil(() => popups.modalTwoOptionPopup.window.gameObject.activeSelf));
            popups.modalTwoOptionPopup.rightButton.onClick.Invoke(); // Cancel
            Assert.True(flow.loginButton.interactable);
            Assert.StartsWith("Sorry, an error occurred.", flow.loginStatusText.text);
            flow.emailTextInput.text = member.Email;
            flow.Login();
            Assert.True(Loaded());
            Assert.Equal(anonId, member.PlayFabId); // the ticket tied the device's player to the member
            // The device-ID flag is cleared, so the next start logs in as the member.
            Assert.Equal((member.CustomId, 0), (PlayerPrefs.GetString("CustomID"), PlayerPrefs.GetInt("SignedInWithDeviceID")));
            Assert.Equal((anonId, 730), (SaveData.playFabID, SaveData.fentetiaCoins)); // the member is the device's player, progress kept
        }

        [Fact]
        public void AnonymousPlayerRegistersAsAMemberWithItsSessionTicket()
        {
            var cards = StartCardService();
            var (anonId, flow) = AnonPortal();
            // An unknown email leads to the registration page with the email carried over.
            Assert.True(CheckEmail(flow, "eve@example.com", flow.registerPage));
            Assert.Equal("eve@example.com", flow.registerEmailInput.text);
            flow.registerFirstNameInput.text = "Eve";
            flow.registerLastNameInput.text = "Elm";
            flow.registerPasswordInput.text = "Passw0rd";
            flow.countryCodeDropdown.value = 1;
            flow.ageToggle.isOn = flow.policyToggle.isOn = true;
            flow.Register();
            Assert.True(EngineHost.RunUntil(() => cards.Users.Count == 1));
            // The new member is created already tied to the anonymous player's PlayFab ID.
            Assert.Equal(("eve@example.com", anonId), (cards.Users[0].Email, cards.Users[0].PlayFabId));
            Assert.True(Loaded());
            Assert.Equal(cards.Users[0].CustomId, PlayerPrefs.GetString("CustomID"));
            Assert.Equal((anonId, 730), (SaveData.playFabID, SaveData.fentetiaCoins));
        }

        [Fact]
        public void LoaderFillsThePlayerDataNamesThePlayerAndLoadsTheNextScene()
        {
            // The player must exist before its inventory and data are filled in.
            PlayFabPlayerFor("loader-id");
            var player = PlayFabServer.Player("loader-id");
            player.Inventory.Add(new ItemInstance { ItemId = "ext_door_1", ItemClass = "ext_door" });
            // Two wishlist categories with one entry each; the door is in the inventory, so only
            // the roof entry should survive loading.
            player.Data["Wishlist"] = "{\"keys\":[\"ext_door\",\"ext_roof\"],\"values\":[{\"entries\":[{\"itemID\":\"ext_door_1\"}]},{\"entries\":[{\"itemID\":\"ext_roof_2\"}]}]}";
            // With this onboarding step stored, the loader leaves the tutorial off.
            player.ReadOnlyData["CottageOnboardingStepNumber"] = "14";
            PlayerPrefs.SetString("CustomID", "loader-id");
            var bar = new List<float>();
            LoginScene();
            // Samples the loading bar on every iteration until the load completes.
            Assert.True(EngineHost.RunUntil(() => { bar.Add(loader.loadingBar.slider.value); return seen.Contains("onLoadingComplete"); }));
            // At least one sample lies strictly between 0 and 1, and zipping each sample with the
            // next shows the bar never moves backwards.
            Assert.True(bar.Any(v => v > 0 && v < 1) && bar.Zip(bar.Skip(1)).All(p => p.Second >= p.First));
            // The bar finishes at 1 and the text shows the percentage with two decimals.
            Assert.Equal((1f, "100.00%"), (bar.Last(), loader.loadingBar.displayText.text));
            Assert.Equal(500, SaveData.fentetiaCoins);
            Assert.Equal(new[] { "ext_door_1" }, SaveData.ownedDecorations["ext_door"]);
            Assert.True(CottageData.itemCatalog.ContainsKey("garden_entitlement_key") && CottageData.decorations.ContainsKey("ext_roof_2"));
            Assert.Equal("cottage_graduation_bundle", CottageData.titleData["fixGraduationStarterBundleID"]);
            Assert.False(SaveData.tutorialActive);
            Assert.Equal("ext_roof_2", WishlistManager.wishlistData.wishlistTable.Values.Single().entries.Single().itemID); // the owned door left it
            // A generated name of two capitalised words and a trailing "#", also saved as the
            // player's PlayFab display name.
            Assert.Matches("^[A-Z][a-z]+[A-Z][a-z]+#$", SaveData.playerDisplayName);
            Assert.Equal(SaveData.playerDisplayName, player.DisplayName);
            Assert.Equal("Portal", SceneManager.GetActiveScene().name);
            Assert.Empty(EngineHost.exceptions);

            // A second load that uses only sync steps; it must still finish and reach
            // HomeExterior, making the second completed load.
            loader.Load(new LoaderSettings // while the loader closes
            {
                loaderPreset = LoaderPreset.COTTAGE, nextScenes = new[] { "HomeExterior" },
                loaderFunctionsSync = { LoaderManager.getItemCatalog, LoaderManager.getUserInventory },
            });
            Assert.True(Loaded(2));
            Assert.Equal("HomeExterior", SceneManager.GetActiveScene().name);
            Assert.Empty(EngineHost.exceptions);
        }

        [Fact]
        public void AFailedLoaderStepRetriesOnceThenAsksToTryAgainOrQuit()
        {
            string playFabId = PlayFabPlayerFor("retry-id");
            SaveData.playFabID = "NOBODY"; // the profile step fails
            int profileCalls = 0;
            // The async step wraps getPlayerProfile to count how many times the loader runs it.
            loader.Load(new LoaderSettings
            {
                loaderPreset = LoaderPreset.PORTAL, nextScenes = new[] { "Portal" },
                loaderFunctionsAsync = { isAsync => { profileCalls++; LoaderManager.getPlayerProfile(isAsync); } },
                loaderFunctionsSync = { LoaderManager.getItemCatalog },
            });
            var modal = popups.modalTwoOptionPopup;
            Assert.True(EngineHost.RunUntil(() => modal.window.gameObject.activeSelf));
            // Two calls means one automatic retry before the loader asks, with Try again and Quit
            // as the choices.
            Assert.Equal((2, "Try again", "Quit"), (profileCalls, modal.leftButtonText.text, modal.rightButtonText.text));
            // No event fires while the load is stuck.
            Assert.Empty(seen);
            SaveData.playFabID = playFabId;
            // With a valid ID restored, Try again runs the profile step a third time and the load
            // completes.
            modal.leftButton.onClick.Invoke();
            Assert.True(Loaded());
            Assert.Equal(3, profileCalls);
            PlayfabUtils.GetPlayerProfile(new GetPlayerProfileRequest { PlayFabId = "NOBODY" }); // after the load, errors open their modal again
            EngineHost.RunFrame();
            Assert.True(modal.window.gameObject.activeSelf);
        }

        [Fact]
        public void PlayFabErrorsOpenTheirModalWhoseButtonsRetryOrCancel()
        {
            LoginResult ok = null;
            PlayFabError failed = null;
            // No account exists for "late-id" and CreateAccount is left unset, so the first
            // attempt fails into the modal.
            PlayfabUtils.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = "late-id" }, r => ok = r, e => failed = e);
            EngineHost.RunFrame();
            var two = popups.modalTwoOptionPopup;
            Assert.Equal(("Our apologies, we are currently experiencing technical difficulties. Please try again later.", "Try again", "Cancel"),
                (two.message.text, two.leftButtonText.text, two.rightButtonText.text));
            PlayFabPlayerFor("late-id");
            two.leftButton.onClick.Invoke(); // the same login again
            EngineHost.RunFrame();
            // The retried call's result reaches the original success callback; the error callback
            // never ran, and the modal closed.
            Assert.True(ok != null && failed == null && !two.window.gameObject.activeSelf);

            PlayFabServer.Reset(); // the session ends
            // The reset server no longer knows the session, so the inventory request fails as
            // unauthenticated.
            PlayfabUtils.GetUserInventory(new GetUserInventoryRequest(), null, e => failed = e);
            EngineHost.RunFrame();
            Assert.Equal("Re-login", popups.modalPopup.buttonText.text);
            popups.modalPopup.button.onClick.Invoke();
            EngineHost.RunFrame();
            // Only after the user presses Re-login does the error callback receive
            // NotAuthenticated, and the login scene is loaded.
            Assert.Equal(PlayFabErrorCode.NotAuthenticated, failed.Error);
            Assert.Equal("LoginScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void DisplayNameMenuPicksRefreshesAndSavesAName()
        {
            PlayFabPlayerFor("named-id");
            // A stored name is shown split at the second capital letter with the "#" dropped:
            // "HazelWren#" becomes "Hazel" and "Wren".
            SaveData.playerDisplayName = "HazelWren#";
            bool returned = false;
            var back = new UnityEvent();
            back.AddListener(() => returned = true);
            // Replaces the menu's return event so the test can tell when the menu has finished.
            var menu = Make<DisplayNameMenu>(m => Set(m, "onReturnToAccountMenuAfterDelay", back));
            TMP_Text Field(string name) => menu.transform.Find(name).GetComponent<TMP_Text>();
            Assert.Equal(("Hazel", "Wren"), (Field("firstFieldText").text, Field("secondFieldText").text));
            menu.RefreshFirstField();
            string first = Field("firstFieldText").text;
            // A refreshed first name comes from the bundled first-name list.
            Assert.Contains(first, File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "displayNameFirst.txt")));
            menu.OnUpdatePreseed();
            // The status reads "Hold on..." while the save request is pending.
            Assert.Equal("Hold on...", Field("statusText").text);
            Assert.True(EngineHost.RunUntil(() => returned));
            // The saved name joins the new first word, the unchanged second word and "#".
            Assert.Equal(first + "Wren#", SaveData.playerDisplayName);
            Assert.Equal(SaveData.playerDisplayName, PlayFabServer.Player("named-id").DisplayName);
            Assert.Contains(SaveData.playerDisplayName, Field("statusText").text);
        }
    }
}
