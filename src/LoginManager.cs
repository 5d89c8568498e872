/*
 * Runs the login screen: it restores a saved PlayFab title id, then logs in again from a saved
 * custom id, logs in anonymously by device id on handhelds, or shows the login form. Email and
 * password login posts to a remote OAuth endpoint whose response supplies the custom id that the
 * PlayFab login then uses; registration posts first and, on success, chains into the same login
 * coroutine. The coroutines report progress and errors through activeStatusText, which Login and
 * Register point at their form's status text before starting a request. Each successful PlayFab
 * login ends in OnLoginSuccess, which stores the session, initializes IAP and starts the loader.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;
using PlayFab;
using PlayFab.ClientModels;
using System.Security.Cryptography;
using System.Text;
using SIS;

public class LoginManager : MonoBehaviour
{
    /// <summary>
    /// Distance added to or taken from the open country list's content position on each frame an
    /// arrow key is held in Update.
    /// </summary>
    public int dropdownBrowseSpeed = 10;

    /// <summary>
    /// Holds the id sent to PlayFab: taken from the login response, a SHA-256 of email plus
    /// password on the dev title, or read back from PlayerPrefs on later launches.
    /// </summary>
    private string customID = ""; // PlayFab now uses custom ids for login
    /// <summary>
    /// Login and Register copy the form into these fields, and the coroutines post the copies.
    /// </summary>
    private string email = "";
    private string password = "";
    private string firstName = "";
    private string lastName = "";
    /// <summary>
    /// Set by Register from the selected option's name; an empty value makes RegisterAttempt refuse
    /// the form.
    /// </summary>
    private string countryCode = "";

    /// <summary>
    /// Dark grey for normal status messages (44, 43, 43 on a 0 to 255 scale, divided by 255 because
    /// Color takes 0 to 1); errorTextColor is used for each failure message.
    /// </summary>
    private Color mainTextColor = new Color(44.0f/255.0f, 43.0f/255.0f, 43.0f/255.0f);
    private Color errorTextColor = new Color(0.8f, 0.0f, 0.0f);

    // Login Form is the parent gameobject holding the whole form since it will likely need to
    // be disabled during various low connectivity tests
    public GameObject loginForm;
    public GameObject enviromentDropdown;

    public GameObject initialPage;
    public GameObject loginPage;
    public GameObject registerPage;
    public GameObject loadingLoginPage;

    public GameObject emailErrorPage;

    public GameObject mobileAnonInitialPage;
    public GameObject mobileAnonPlayNoticePage;
    public GameObject mobileAnonLoadingLoginPage;
    public GameObject mobileAnonErrorPage;
    /// <summary>
    /// Set by Start on a handheld with no saved CustomID; while true, GoToInitialPage sends the
    /// player to the anonymous page instead.
    /// </summary>
    private bool onAnonMobile = false;

    public GameObject tryAgainPage;

    [Header("Login Page Fields")]
    public TMP_InputField emailTextInput;
    public TMP_InputField passwordTextInput;

    [Header("Register Page Fields")]
    public TMP_InputField registerFirstNameInput;
    public TMP_InputField registerLastNameInput;
    public TMP_InputField registerEmailInput;
    public TMP_InputField registerPasswordInput;
    public TMP_Dropdown countryCodeDropdown;
    public Toggle newsletterToggle;
    public Toggle policyToggle;
    public Toggle ageToggle;

    [Header("")]
    public Button loginButton;
    public Button registerButton;
    public GameObject loginStatus;
    public GameObject registerStatus;

    private TMP_Text loginStatusText;
    private TMP_Text registerStatusText;
    /// <summary>
    /// Points at loginStatusText or registerStatusText; Login or Register sets it before starting a
    /// coroutine that writes to it, and CheckLoginButton and CheckRegisterButton clear it when
    /// called.
    /// </summary>
    private TMP_Text activeStatusText;
    private bool newsletter;
    private bool policy;

    private string passwordCheck;

    public GameObject RegisterPasswordError;
    public GameObject RegisterEmailError;

    // Use this for initialization
    void Start()
    {
        // Requires at least one digit, one lowercase and one uppercase letter, and eight or more
        // characters in total: "Passw0rd" matches, while "password1" fails for lack of a capital.
        passwordCheck = @"^(?=.*\d)(?=.*[a-z])(?=.*[A-Z]).{8,}$";

        // The toggles enable both buttons, so the lines below must run afterwards to disable each
        // button again while its form is still incomplete.
        LoginFieldsToggle(true);
        RegisterFieldsToggle(true);

        loginStatusText = loginStatus.GetComponent<TMP_Text>();
        registerStatusText = registerStatus.GetComponent<TMP_Text>();

        if (loginButton != null)
        {
            loginButton.interactable = LoginButtonInteractive();
        }
        if (registerButton != null)
        {
            registerButton.interactable = RegisterButtonInteractive();
        }

        // Loading must come first, because SetupCountryCodeDropdown reads the list that
        // LoadCountryCodes fills.
        LoginCountryCodeLookup.LoadCountryCodes();
        SetupCountryCodeDropdown();

        // There is a scheme by which login happens regardless of connection
        // First we check if the player previously logged in (via custom id)
        // if they did their save data will have last used title id, if not assume prod		
        if (PlayerPrefs.HasKey("TitleID"))
        {
            // The title id saved at the last successful form login, so a returning player stays in
            // the same environment.
            PlayFabSettings.TitleId = PlayerPrefs.GetString("TitleID");
        }
        else
        {
            PlayFabSettings.TitleId = LoginConfig.ProdTitleID;
        }

        // First check if they were on an anon login and login if so
        if (PlayerPrefs.GetInt("SignedInWithDeviceID") == 1 && SystemInfo.deviceType == DeviceType.Handheld)
        {
            AnonLogin();
        }
        // Else they were logged in if the PlayerPref checks out
        else if (PlayerPrefs.HasKey("CustomID"))
        {
            // A player has previously logged in and linked a custom id to their save data
            // Set the pop up page to say 'logging you again...'
            loadingLoginPage.SetActive(true);
            customID = PlayerPrefs.GetString("CustomID");
            // CreateAccount is false because this id was linked at an earlier login and should
            // already exist.
            PlayFabLogin(false);
        }
        // Otherwise finally, we should show the login screen for the first time
        else
        {
            loginForm.SetActive(true);
            // The case labels repeat the values of LoginConfig's three title id fields, so
            // changing those fields requires changing these labels; the indexes match
            // onEnviromentValueChanged, and unknown ids show production.
            switch (PlayFabSettings.TitleId)
            {
                case "YOUR_DEV_TITLE_ID":
                    enviromentDropdown.GetComponentInChildren<Dropdown>(true).value = 0;
                    break;
                case "YOUR_STAGE_TITLE_ID":
                    enviromentDropdown.GetComponentInChildren<Dropdown>(true).value = 1;
                    break;
                case "YOUR_PROD_TITLE_ID":
                    enviromentDropdown.GetComponentInChildren<Dropdown>(true).value = 2;
                    break;
                default:
                    enviromentDropdown.GetComponentInChildren<Dropdown>(true).value = 2;
                    break;
            }
        }

        // If no custom ID found and on anon mobile, go straight to anon login page
        if (SystemInfo.deviceType == DeviceType.Handheld && !PlayerPrefs.HasKey("CustomID"))
        {
            GoToAnonLoginPage();
            onAnonMobile = true;
        }
    }

    // Grabs the list of countryCodes defined in resources and loads them
    // into the country code dropdown
    private void SetupCountryCodeDropdown()
    {
        // The first three options are fixed: index 0 is the placeholder, then USA and UK are
        // pinned to the top. Dropdown indexes therefore do not line up with countryCodeListings,
        // so Register looks the chosen option up by its name.
        countryCodeDropdown.ClearOptions();
        countryCodeDropdown.AddOptions(new List<string> { "Select country" });
        countryCodeDropdown.AddOptions(new List<string> { "USA" });
        countryCodeDropdown.AddOptions(new List<string> { "UNITED KINGDOM" });

        foreach (LoginCountryCodeLookup.CountryCodeListing listing in LoginCountryCodeLookup.countryCodeListings)
        {
            // Names are compared exactly as written, so a different spelling in the resource file
            // would list USA or the United Kingdom twice.
            if (listing.countryName != "UNITED KINGDOM" && listing.countryName != "USA")
            {
                countryCodeDropdown.AddOptions(new List<string> { listing.countryName });
            }
        }
    }

    private void Update()
    {
        // The child named "Dropdown List" is looked up on each frame, so arrow-key scrolling
        // applies only while that child exists.
        if(countryCodeDropdown.transform.Find("Dropdown List") != null)
        {
            Transform dropdownContent = countryCodeDropdown.transform.Find("Dropdown List/Viewport/Mask/Content");
            if (Input.GetKey(KeyCode.DownArrow))
            {
                // Holding the down arrow raises the content so that later entries come into view;
                // the up arrow lowers it.
                dropdownContent.transform.position += new Vector3(0, dropdownBrowseSpeed, 0);
            }
            if (Input.GetKey(KeyCode.UpArrow))
            {
                dropdownContent.transform.position -= new Vector3(0, dropdownBrowseSpeed, 0);
            }
        }
    }

    // Choose between two login screens for mobile
    public void GoToAnonLoginPage()
    {
        initialPage.SetActive(false);
        loginPage.SetActive(false);
        registerPage.SetActive(false);
        loadingLoginPage.SetActive(false);
        tryAgainPage.SetActive(false);
        emailErrorPage.SetActive(false);

        mobileAnonInitialPage.SetActive(true);
        mobileAnonPlayNoticePage.SetActive(false);
    }
    public void GoToAnonPlayPage()
    {
        mobileAnonInitialPage.SetActive(false);
        mobileAnonPlayNoticePage.SetActive(true);
    }

    public void GoToInitialPage()
    {
        // On anonymous mobile the regular initial page is never shown; the anonymous page replaces
        // it.
        if (onAnonMobile)
        {
            GoToAnonLoginPage();
            return;
        }

        initialPage.SetActive(true);
        loginPage.SetActive(false);
        registerPage.SetActive(false);
        loadingLoginPage.SetActive(false);
        tryAgainPage.SetActive(false);
        emailErrorPage.SetActive(false);

        mobileAnonInitialPage.SetActive(false);
        mobileAnonPlayNoticePage.SetActive(false);
    }

    public void GoToLoginPage()
    {
        loginPage.SetActive(true);
        initialPage.SetActive(false);
        registerPage.SetActive(false);
        loadingLoginPage.SetActive(false);
        tryAgainPage.SetActive(false);
        emailErrorPage.SetActive(false);

        mobileAnonInitialPage.SetActive(false);
        mobileAnonPlayNoticePage.SetActive(false);

        // Clears the fields so that entries from an earlier visit are not reused.
        emailTextInput.text = String.Empty;
        passwordTextInput.text = String.Empty;
    }

    public void GoToRegisterPage()
    {
        registerPage.SetActive(true);
        initialPage.SetActive(false);
        loginPage.SetActive(false);
        loadingLoginPage.SetActive(false);
        tryAgainPage.SetActive(false);
        emailErrorPage.SetActive(false);

        mobileAnonInitialPage.SetActive(false);
        mobileAnonPlayNoticePage.SetActive(false);

        registerFirstNameInput.text = String.Empty;
        registerLastNameInput.text = String.Empty;
        registerEmailInput.text = String.Empty;
        registerPasswordInput.text = String.Empty;
        registerStatusText.text = String.Empty;
        // Index 0 is the "Select country" placeholder, which keeps RegisterButtonInteractive false
        // until a country is chosen.
        countryCodeDropdown.value = 0;

        ageToggle.isOn = false;
        policyToggle.isOn = false;
        newsletterToggle.isOn = false;
    }
    
    /// <summary>
    /// Clears any previous status message and recomputes whether login can be pressed from the
    /// current field contents.
    /// </summary>
    public void CheckLoginButton()
    {
        if (activeStatusText != null)
        {
            activeStatusText.text = "";
        }

        if (loginButton != null)
        {
            loginButton.interactable = LoginButtonInteractive();
        }

        
    }

    public void CheckRegisterButton()
    {
        if (activeStatusText != null)
        {
            activeStatusText.text = "";
        }

        if (registerButton != null)
        {
            registerButton.interactable = RegisterButtonInteractive();
        }
    }

    /// <summary>
    /// Both fields must hold something other than whitespace; "   " counts as empty.
    /// </summary>
    private bool LoginButtonInteractive()
    {
        if (String.IsNullOrWhiteSpace(emailTextInput.text))
        {
            return false;
        }
        if (String.IsNullOrWhiteSpace(passwordTextInput.text))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The newsletter toggle is the only optional input; names, email, password, a non-placeholder
    /// country, age and policy are all required.
    /// </summary>
    private bool RegisterButtonInteractive()
    {
        if (String.IsNullOrWhiteSpace(registerFirstNameInput.text))
        {
            return false;
        }
        if (String.IsNullOrWhiteSpace(registerLastNameInput.text))
        {
            return false;
        }
        if (String.IsNullOrWhiteSpace(registerEmailInput.text))
        {
            return false;
        }
        if (String.IsNullOrWhiteSpace(registerPasswordInput.text))
        {
            return false;
        }
        if (countryCodeDropdown.value == 0)
        {
            return false;
        }
        if (ageToggle.isOn != true)
        {
            return false;
        }
        if (policyToggle.isOn != true)
        {
            return false;
        }

        return true;
    }

    public void Login()
    {
        email = emailTextInput.text;
        password = passwordTextInput.text;

        // On the dev title the remote service is skipped and the credentials themselves become the
        // custom id.
        if (PlayFabSettings.TitleId.Equals(LoginConfig.DevTitleID))
        {
            Debug.Log("dev environement login");
            string combinedString = email + password;
            customID = GetSHA256HashString(combinedString);

            // Saving the id and the title id lets Start log in again on the next launch without
            // the form.
            PlayerPrefs.SetString("CustomID", customID);
            PlayerPrefs.SetString("TitleID", PlayFabSettings.TitleId);

            // CreateAccount is true here because a hash from a new email and password pair has no
            // PlayFab account yet.
            PlayFabLogin(true);
            return;
        }

        // Must be set before the coroutine starts, since LoginAttempt and JanusErrorHandler write
        // to it.
        activeStatusText = loginStatusText;

        activeStatusText.color = mainTextColor;
        activeStatusText.text = "Logging you in ... please wait a moment.";

        // The fields stay disabled until the request ends; only a failure re-enables them.
        LoginFieldsToggle(false);

        StartCoroutine(LoginAttempt());
    }

    // active turns the login form fields on or off
    private void LoginFieldsToggle(bool active)
    {
        emailTextInput.interactable = active;
        passwordTextInput.interactable = active;
        loginButton.interactable = active;
    }

    private void RegisterFieldsToggle(bool active)
    {
        registerFirstNameInput.interactable = active;
        registerLastNameInput.interactable = active;
        registerEmailInput.interactable = active;
        registerPasswordInput.interactable = active;
        countryCodeDropdown.interactable = active;
        newsletterToggle.interactable = active;
        policyToggle.interactable = active;
        ageToggle.interactable = active;
        registerButton.interactable = active;
    }

    public void Register()
    {
        if (PlayFabSettings.TitleId.Equals(LoginConfig.DevTitleID))
        {
            activeStatusText = registerStatusText;
            activeStatusText.text = "Registration is not supported on current environment";
            return;
        }

        email = registerEmailInput.text;
        password = registerPasswordInput.text;
        firstName = registerFirstNameInput.text;
        lastName = registerLastNameInput.text;
        // The placeholder option is found nowhere in the list, which gives no country.
        countryCode = LoginCountryCodeLookup.GetCountryCodeByName(countryCodeDropdown.options[countryCodeDropdown.value].text);
        newsletter = newsletterToggle.isOn;
        policy = policyToggle.isOn;

        activeStatusText = registerStatusText;

        activeStatusText.color = mainTextColor;
        activeStatusText.text = "Creating your free membership...";

        RegisterFieldsToggle(false);

        StartCoroutine(RegisterAttempt());
    }

    /// <summary>
    /// Posts the stored email and password as multipart form data and, on success, saves the
    /// returned ids and logs in to PlayFab. The registered flag only chooses which form to
    /// re-enable on failure: true when RegisterAttempt chained into this coroutine.
    /// </summary>
    IEnumerator<UnityWebRequestAsyncOperation> LoginAttempt(bool registered = false)
    {
        // With no connection this exits with the fields of the form that started it enabled again.
        if (IsInternetConnectionLost())
        {
            if (registered)
            {
                RegisterFieldsToggle(true);
            }
            else
            {
                LoginFieldsToggle(true);
            }
            // IsInternetConnectionLost has already shown its modal, so no status text is written
            // here.
            yield break;
        }

        Debug.Log("In coroutine to login");

        List<IMultipartFormSection> loginForm = new List<IMultipartFormSection>();
        loginForm.Add(new MultipartFormDataSection("username", email));
        loginForm.Add(new MultipartFormDataSection("password", password));
        // Asks the endpoint for a token response, which JanusSuccessfulLoginResponse reads.
        loginForm.Add(new MultipartFormDataSection("response_type", "token"));

        byte[] boundary = UnityWebRequest.GenerateBoundary();

        using UnityWebRequest loginRequest = UnityWebRequest.Post(LoginConfig.LoginRequest + LoginConfig.clientID, loginForm, boundary);
        Debug.Log("Request posted");

        yield return loginRequest.SendWebRequest();

        // An HTTP error status counts as a failure too, so the response body is still passed on to
        // be read as an error message.
        if (loginRequest.isNetworkError || loginRequest.isHttpError)
        {
            Debug.Log("Request error");
            if (registered)
            {
                RegisterFieldsToggle(true);
            }
            else
            {
                LoginFieldsToggle(true);
            }
            JanusErrorHandler(loginRequest.downloadHandler.text);

        }
        else
        {
            Debug.Log("Request success");
            // The form fields stay disabled on success; the PlayFab login that follows moves on to
            // the loader or to the retry page.
            JanusSuccessfulLoginResponse janusResponse = JsonUtility.FromJson<JanusSuccessfulLoginResponse>(loginRequest.downloadHandler.text);

            activeStatusText.text = "Logging in...";

            customID = janusResponse.custom_id;
            PlayerPrefs.SetString("CustomID", customID);
            // The access token is stored alongside the custom id for later use, not read again
            // here.
            PlayerPrefs.SetString("OauthToken", janusResponse.access_token);

            // Recorded only after a successful response, so a failed attempt leaves the previous
            // environment saved.
            PlayerPrefs.SetString("TitleID", PlayFabSettings.TitleId);

            // CreateAccount is false: the service returns a custom id that should already exist on
            // PlayFab.
            PlayFabLogin(false);
            
        }
    }

    /// <summary>
    /// Builds the registration form, rejects missing country, age or policy input and passwords
    /// that fail the pattern, then posts it; success chains into LoginAttempt(true) with the same
    /// email and password copies. Every exit before the request re-enables the register fields and
    /// writes a red message.
    /// </summary>
    IEnumerator<UnityWebRequestAsyncOperation> RegisterAttempt()
    {
        if (IsInternetConnectionLost())
        {
            RegisterFieldsToggle(true);
            yield break;
        }

        List<IMultipartFormSection> registerForm = new List<IMultipartFormSection>();

        // The sections are built before the checks, so a failure while building them is caught by
        // the ArgumentException handler below.
        try
        {
            registerForm.Add(new MultipartFormDataSection("email", email));

            registerForm.Add(new MultipartFormDataSection("password", password));

            registerForm.Add(new MultipartFormDataSection("first_name", firstName));

            registerForm.Add(new MultipartFormDataSection("last_name", lastName));
            registerForm.Add(new MultipartFormDataSection("permissions", BuildPermissionsJSON()));
            registerForm.Add(new MultipartFormDataSection("billing_address", BuildCountryCodeJSON()));

            // An empty countryCode means the selected name was not found in the lookup list, which
            // also covers the placeholder.
            if (countryCodeDropdown.value <= 0 || countryCode == "")
            {
                throw new MissingFieldException("Please specify a country code.");
            }

            if (ageToggle.isOn != true)
            {
                throw new MissingFieldException("Please certify that you are at least 13 years of age.");
            }
            if (policyToggle.isOn != true)
            {
                throw new MissingFieldException("Please agree to the privacy policy and terms of service");
            }
        }
        catch (ArgumentException)
        {
            RegisterFieldsToggle(true);
            activeStatusText.color = errorTextColor;
            activeStatusText.text = "Sorry, an error occurred. Please try again and if the problem persists, please email help@cardservice.example";
            yield break;
        }
        catch (MissingFieldException e)
        {
            RegisterFieldsToggle(true);
            activeStatusText.color = errorTextColor;
            activeStatusText.text = "Some required information is either missing or invalid.\n" + e.Message;
            yield break;
        }


        // The pattern check runs only after all required fields pass, so at most one message is
        // shown at a time.
        if (PasswordRegCheck(password) != true)
        {
            // Add password req error to "incorrect" field and skip rest of coroutine
            RegisterFieldsToggle(true);
            activeStatusText.color = errorTextColor;
            RegisterPasswordError.SetActive(true);
            activeStatusText.text = "Password must be at least 8 characters including at least one capital letter and one number.";
            yield break;
        }

        byte[] boundary = UnityWebRequest.GenerateBoundary();

        using UnityWebRequest registerRequest = UnityWebRequest.Post(LoginConfig.RegisterRequest + LoginConfig.clientID, registerForm, boundary);
        yield return registerRequest.SendWebRequest();

        if (registerRequest.isNetworkError || registerRequest.isHttpError)
        {
            RegisterFieldsToggle(true);
            JanusErrorHandler(registerRequest.downloadHandler.text);
        }
        else
        {
            activeStatusText.color = mainTextColor;
            activeStatusText.text = "Logging you in ... please wait a moment.";
            // The status text switches to the login message because the same form now waits for
            // the login result.
            StartCoroutine(LoginAttempt(true));
        }
    }
    
    private bool PasswordRegCheck(string password)
    {

        // The pattern is anchored at both ends, so any match means the whole password qualifies.
        if (System.Text.RegularExpressions.Regex.Matches(password, passwordCheck, System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace).Count > 0)
        {
            return true;
        }
        return false;
    }

    // Returns true if the internet connection is lost - also spawns in popup modal, if connection is lost.
    private static bool IsInternetConnectionLost()
    {
        bool outcome = Application.internetReachability == NetworkReachability.NotReachable;
        if (outcome)
        {
            CommonModalPopups.DisplayInternetLostModal();
        }
        return outcome;
    }

    /// <summary>
    /// Reads the error body and shows a message by error type. A body that fails to parse, or has
    /// no error object, leaves errorType null, and a switch on a null string falls to the default
    /// message.
    /// </summary>
    private void JanusErrorHandler(string downloadText)
    {
        LoginErrorWrapper errorWrapper = null;
        try
        {
            errorWrapper = JsonUtility.FromJson<LoginErrorWrapper>(downloadText);
        }
        catch (ArgumentException)
        {
        }

        bool hasError = errorWrapper != null && errorWrapper.error != null;
        string errorType = hasError ? errorWrapper.error.type : null;
        string errorMessage = hasError ? errorWrapper.error.message : null;


        switch (errorType)
        {
            case ("HTTPForbidden"):
                activeStatusText.color = errorTextColor;
                activeStatusText.text = "Incorrect email or password. Please try again.";
                break;
            case ("CustomerAlreadyRegistered"):
                activeStatusText.color = errorTextColor;
                activeStatusText.text = "There is already a membership registered with this email address.";
                RegisterEmailError.SetActive(true);
                break;
            case ("Invalid"):
                activeStatusText.color = errorTextColor;
                activeStatusText.text = "Some required information is either missing or invalid. Please try again.";
                // Any email entry in the details replaces the generic invalid-input message with
                // one about the email address.
                if(errorWrapper.error.details != null && errorWrapper.error.details.email != null)
                {
                    activeStatusText.text = "Please enter a valid email address.";
                    RegisterEmailError.SetActive(true);
                }
                break;
            default:
                activeStatusText.color = errorTextColor;
                activeStatusText.text = "Sorry, an error occurred. Please try again and if the problem persists, please email help@cardservice.example";
                break;
        }
    }

    /// <summary>
    /// Produces a one-element JSON array. JsonUtility writes
    /// {"permission_number":110000,"result":"U","preDASHchecked":0,...}; replacing "DASH" gives the
    /// key "pre-checked", and the brackets turn the object into [{...}]. The result is "C" when the
    /// newsletter toggle is on and "U" otherwise.
    /// </summary>
    private string BuildPermissionsJSON()
    {
        LoginPermissions newPermission = new LoginPermissions();
        newPermission.permission_number = 110000;
        newPermission.result = "U";
        if (newsletterToggle != null)
        {
            newPermission.result = (newsletterToggle.isOn == true) ? "C" : "U";
        }
        newPermission.preDASHchecked = 0;
        newPermission.page_number = 110012;
        newPermission.page_question_status_number = 110020;
        newPermission.source = "jl542";

        string newPermissionJSON = JsonUtility.ToJson(newPermission).Replace("DASH", "-").Insert(0, "[");
        return newPermissionJSON.Insert(newPermissionJSON.Length, "]");
    }

    private string BuildCountryCodeJSON()
    {
        // Serializes to {"country":"..."} using the value Register looked up.
        LoginCountryCode newCountryCode = new LoginCountryCode();
        newCountryCode.country = countryCode;

        string newCountryCodeJSON = JsonUtility.ToJson(newCountryCode);
        return newCountryCodeJSON;
    }

    /// <summary>
    /// Both failures, on a first login and on a return login, go to OnPlayerPrefErrorLoading, which
    /// offers the retry page.
    /// </summary>
    private void PlayFabLogin(bool createAccount)
    {
        PlayfabUtils.LoginWithCustomID(new LoginWithCustomIDRequest
        {
            CustomId = customID,
            CreateAccount = createAccount
        }, OnLoginSuccess, OnPlayerPrefErrorLoading, PlayfabUtils.PlayfabErrorResponseType.OpenModal);
    }

    /// <summary>
    /// Shows the loading page and hides any earlier error before the request, so the retry button
    /// can call this again.
    /// </summary>
    public void AnonLogin()
    {
        mobileAnonLoadingLoginPage.SetActive(true);
        mobileAnonErrorPage.SetActive(false);
        PlayFabAnonLogin(true);
    }

    private void PlayFabAnonLogin(bool createAccount)
    {
        // The device's unique identifier serves as the custom id, so the same device always
        // reaches the same anonymous account.
        PlayfabUtils.LoginWithCustomID(new LoginWithCustomIDRequest
        {
            CustomId = SystemInfo.deviceUniqueIdentifier,
            CreateAccount = createAccount
        }, OnAnonLoginSuccess, OnAnonLoginError, PlayfabUtils.PlayfabErrorResponseType.OpenModal);
    }

    // Upon successful PlayFab login, store the session and start the loader
    void OnLoginSuccess(LoginResult result)
    {
        // The PlayFab id and session ticket are stored before the event is dispatched and the
        // loader starts.
        SaveData.playFabID = result.PlayFabId;
        SaveData.playerSessionTicket = result.SessionTicket;
        Debug.Log("Login Successful!");
        EventManager.instance.DispatchEvent(EventStrings.onLoginSuccessful, null) ;
        //Setup the PurchaseAPI
        //If the environment changed, then we need to re-launch the app and re-intialize the iAPManager
        InitializeIAP();
        GoToLoader();
    }

    // IAPManager is currently created per build, at a set title id. If that is changed because we are switching environments
    // we can no longer use the singleton's old instance without reinitializing it. 
    private void InitializeIAP()
    {        
        // Without the IAP prefab the error is logged, but the login still continues to the loader.
        if (IAPManager.GetInstance() == null)
        {
            Debug.LogError("The IAP prefab must exist in the scene to initialize IAP system.");
            return;
        }

        IAPManager.GetInstance().Initialize();
    }

    void OnAnonLoginSuccess(LoginResult result)
    {
        // Makes Start take the anonymous route on the next handheld launch.
        PlayerPrefs.SetInt("SignedInWithDeviceID", 1);
        OnLoginSuccess(result);
    }

    void OnPlayerPrefErrorLoading(PlayFabError result)
    {
        // The loading page is hidden so the retry page is the only prompt shown.
        loadingLoginPage.SetActive(false);
        tryAgainPage.SetActive(true);
    }

    void OnAnonLoginError(PlayFabError result)
    {
        mobileAnonLoadingLoginPage.SetActive(false);
        mobileAnonErrorPage.SetActive(true);
    }

    /// <summary>
    /// Re-reads the saved id rather than trusting customID, then repeats the return login with
    /// CreateAccount false.
    /// </summary>
    public void TryPlayerPrefLoadAgain()
    {
        tryAgainPage.SetActive(false);
        loadingLoginPage.SetActive(true);

        // A player has previously logged in and linked a custom id to their save data
        customID = PlayerPrefs.GetString("CustomID");
        PlayFabLogin(false);
    }

    void GoToLoader()
    {
        // Opens the Portal scene through the portal preset after fetching title data, read-only
        // user data and the profile as asynchronous steps, and the catalog, inventory and wishlist
        // as synchronous steps.
        LoaderSettings loaderSettings = new LoaderSettings
        {
            loaderPreset = LoaderPreset.PORTAL,
            nextScenes = new string[] { "Portal" },
            loaderFunctionsAsync = new List<LoaderStep>
            {
                new LoaderStep(LoaderManager.getTitleData),
                new LoaderStep(LoaderManager.getUserReadOnlyData),
                new LoaderStep(LoaderManager.getPlayerProfile)
            },
            loaderFunctionsSync = new List<LoaderStep>
            {
                new LoaderStep(LoaderManager.getItemCatalog),
                new LoaderStep(LoaderManager.getUserInventory),
                new LoaderStep(LoaderManager.getRemoteWishlist)
            }
        };

        LoaderManager.instance.Load(loaderSettings);
    }

    /// <summary>
    /// Maps dropdown index 0 to dev, 1 to stage and 2 to production, with any other index treated
    /// as production, mirroring the mapping in Start.
    /// </summary>
    public void onEnviromentValueChanged(Dropdown change)
    {
        string currentTitleId = "";
        switch (change.value)
        {
            case 0:
                currentTitleId = LoginConfig.DevTitleID;
                break;
            case 1:
                currentTitleId = LoginConfig.StageTitleID;
                break;
            case 2:
                currentTitleId = LoginConfig.ProdTitleID;
                break;
            default:
                currentTitleId = LoginConfig.ProdTitleID;
                break;
        }
        Debug.Log("Changing TitleID to " + currentTitleId);

        // Only the setting is changed here; the choice is saved to PlayerPrefs only by a later
        // successful login, and LoginConfig's URLs follow it immediately.
        PlayFabSettings.TitleId = currentTitleId;
    }

    /// <summary>
    /// Returns the SHA-256 of the UTF-8 bytes as lowercase hex.
    /// </summary>
    private string GetSHA256HashString(string inputString)
    {
        SHA256 sha256Hash = SHA256.Create();
        byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(inputString));
        StringBuilder builder = new StringBuilder();

        for (int i = 0; i < bytes.Length; i++)
        {
            // "x2" writes each byte as two hex digits, so the 32-byte hash becomes a 64-character
            // string.
            builder.Append(bytes[i].ToString("x2"));
        }

        return builder.ToString();
    }
}
