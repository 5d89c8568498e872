using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
    public class LoginLoaderTests : EngineTest
    {
        readonly List<string> seen = new List<string>();
        EventManager events;
        GlobalPopUpWindows popups;
        LoaderManager loader;

        public LoginLoaderTests()
        {
            PlayfabUtils.EnableModalWindowOnError = true; // as the game starts
            (events, popups, loader) = Persistent();
            popups.modalPopup.window.gameObject.SetActive(false); // the prefab holds them closed
            popups.modalTwoOptionPopup.window.gameObject.SetActive(false);
            foreach (var name in new[] { "onLoginSuccessful", "onLoadingComplete" })
                events.AddEventListener(name, _ => seen.Add(name));
        }

        /// <summary>The login scene: the manager, its status texts and the environment dropdown wired as the scene wires them, and the IAP prefab.</summary>
        static LoginManager LoginScene() 
        {
            Make<IAPManager>();
            return Make<LoginManager>(l =>
            {
                l.loginStatus.AddComponent<TextMeshProUGUI>();
                l.registerStatus.AddComponent<TextMeshProUGUI>();
                var env = l.enviromentDropdown.AddComponent<Dropdown>();
                env.onValueChanged.AddListener(_ => l.onEnviromentValueChanged(env));
                l.loginButton.onClick.AddListener(l.Login);
                l.registerButton.onClick.AddListener(l.Register);
                foreach (var page in new[] { l.loginForm, l.loadingLoginPage, l.tryAgainPage, l.mobileAnonInitialPage, l.mobileAnonPlayNoticePage, l.mobileAnonLoadingLoginPage, l.mobileAnonErrorPage })
                    page.SetActive(false);
            });
        }

        static string PlayFabPlayerFor(string customId)
        {
            PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = customId, CreateAccount = true }, null, null);
            return PlayFabServer.Player(customId).PlayFabId;
        }

        bool Loaded(int times = 1) => EngineHost.RunUntil(() => seen.Count(s => s == "onLoadingComplete") == times);

        static string Status(GameObject status) => status.GetComponent<TMP_Text>().text;

        [Fact]
        public void SignInWithCardServiceLogsIntoPlayFabAndLoadsThePortal()
        {
            var user = StartCardService().AddUser("ann@example.com", "Secret12", "Ann", "Lee");
            string playFabId = PlayFabPlayerFor(user.CustomId);
            IAPManager.controller = null;
            var login = LoginScene();
            EngineHost.RunFrame();
            Assert.True(login.loginForm.activeSelf);
            login.CheckLoginButton();
            Assert.False(login.loginButton.interactable);
            login.emailTextInput.text = user.Email;
            login.passwordTextInput.text = "Wrong123";
            login.loginButton.onClick.Invoke();
            Assert.True(EngineHost.RunUntil(() => login.loginButton.interactable));
            Assert.Equal("Incorrect email or password. Please try again.", Status(login.loginStatus));
            login.passwordTextInput.text = "Secret12";
            login.loginButton.onClick.Invoke();
            Assert.True(Loaded());
            Assert.Equal(new[] { "onLoginSuccessful", "onLoadingComplete" }, seen);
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
            Assert.Equal(new[] { "Select country", "USA", "UNITED KINGDOM", "CANADA" }, login.countryCodeDropdown.options.Take(4).Select(o => o.text));
            login.registerFirstNameInput.text = "Bea";
            login.registerLastNameInput.text = "Moss";
            login.registerEmailInput.text = "bea@example.com";
            login.registerPasswordInput.text = "password";
            login.countryCodeDropdown.value = 2;
            login.ageToggle.isOn = login.policyToggle.isOn = true;
            login.CheckRegisterButton();
            Assert.True(login.registerButton.interactable);
            login.registerButton.onClick.Invoke();
            EngineHost.RunFrames(2);
            Assert.True(login.RegisterPasswordError.activeSelf);
            Assert.StartsWith("Password must be at least 8 characters", Status(login.registerStatus));
            Assert.Empty(cards.Users);

            login.registerPasswordInput.text = "Passw0rd";
            login.registerButton.onClick.Invoke();
            Assert.True(EngineHost.RunUntil(() => cards.Users.Count == 1));
            var user = cards.Users[0];
            Assert.Equal(("Bea", "Moss", "Passw0rd"), (user.FirstName, user.LastName, user.Password));
            PlayFabPlayerFor(user.CustomId); // the service's account for the new member
            Assert.True(Loaded());
            Assert.Equal(user.CustomId, PlayerPrefs.GetString("CustomID"));
        }

        [Fact]
        public void DevTitleLogsInWithAHashOfTheCredentialsAndCreatesTheAccount()
        {
            var login = LoginScene();
            EngineHost.RunFrame();
            login.enviromentDropdown.GetComponent<Dropdown>().value = 0;
            Assert.Equal(LoginConfig.DevTitleID, PlayFabSettings.TitleId);
            login.Register();
            Assert.Equal("Registration is not supported on current environment", Status(login.registerStatus));
            login.emailTextInput.text = "dev@example.com";
            login.passwordTextInput.text = "pw";
            login.loginButton.onClick.Invoke();
            Assert.True(Loaded());
            string hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("dev@example.compw"))).ToLowerInvariant();
            Assert.Equal(PlayFabServer.Player(hash).PlayFabId, SaveData.playFabID);
            Assert.Equal((hash, LoginConfig.DevTitleID), (PlayerPrefs.GetString("CustomID"), PlayerPrefs.GetString("TitleID")));
        }

        [Fact]
        public void SavedCustomIdLogsInAtStartAndAFailureOffersTryAgain()
        {
            PlayerPrefs.SetString("CustomID", "saved-id");
            var login = LoginScene();
            EngineHost.RunFrame();
            Assert.True(login.loadingLoginPage.activeSelf);
            Assert.True(EngineHost.RunUntil(() => popups.modalTwoOptionPopup.window.gameObject.activeSelf));
            popups.modalTwoOptionPopup.rightButton.onClick.Invoke(); // Cancel
            Assert.True(login.tryAgainPage.activeSelf && !login.loadingLoginPage.activeSelf);
            string playFabId = PlayFabPlayerFor("saved-id");
            login.TryPlayerPrefLoadAgain();
            Assert.True(Loaded());
            Assert.Equal(playFabId, SaveData.playFabID);
        }

        [Fact]
        public void HandheldPlaysAnonymouslyWithItsDeviceIdAndComesBackTheSameWay()
        {
            SystemInfo.deviceType = DeviceType.Handheld;
            SystemInfo.deviceUniqueIdentifier = "device-7";
            var login = LoginScene();
            EngineHost.RunFrame();
            Assert.True(login.mobileAnonInitialPage.activeSelf);
            login.GoToAnonPlayPage();
            login.AnonLogin();
            Assert.True(Loaded());
            string playFabId = PlayFabServer.Player("device-7").PlayFabId;
            Assert.Equal(playFabId, SaveData.playFabID);
            Assert.Equal(1, PlayerPrefs.GetInt("SignedInWithDeviceID"));

            SaveData.playFabID = null;
            LoginScene();
            Assert.True(Loaded(2));
            Assert.Equal(playFabId, SaveData.playFabID);
            Assert.Empty(EngineHost.exceptions);
        }
    }
}
