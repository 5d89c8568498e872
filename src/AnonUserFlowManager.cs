using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// Drives the anonymous sign-in flow: check the email's status, then either log in or register with
/// Janus, then log in to PlayFab with the returned custom ID.
/// </summary>
public class AnonUserFlowManager : MonoBehaviour
{
    // Page references
    public GameObject signupPage;
    public GameObject loginPage;
    public GameObject registerPage;
    public GameObject CSPage;

    // Details Page Fields
    [Header("Details Page Fields")]
    public TMP_InputField emailDetailsTextInput;
    public TMP_Text detailsStatusText;

    // Login Page Fields
    [Header("Login Page Fields")]
    public TMP_InputField emailTextInput;
    public TMP_InputField passwordTextInput;

    // Register Page Fields
    [Header("Register Page Fields")]
    public TMP_InputField registerFirstNameInput;
    public TMP_InputField registerLastNameInput;
    public TMP_InputField registerEmailInput;
    public TMP_InputField registerPasswordInput;
    public TMP_Dropdown countryCodeDropdown;
    public Toggle newsletterToggle;
    public Toggle policyToggle;
    public Toggle ageToggle; 

    // CS Page Fields
    [Header("CS Page Fields")]
    public TMP_Text playfabIdText;

    // Other fields
    [Header("")]
    public Button loginButton;
    public Button registerButton;
    public Button checkEmailStatusButton;
    // A field for display a text prompt to the user while they're waiting for AWS/PlayFab to respond
    public GameObject loginStatus;
    public GameObject registerStatus;
    public TextMeshProUGUI loginStatusText;
    public TextMeshProUGUI registerStatusText;
    /// <summary>
    /// Points at whichever status text (login or register) the current attempt writes to. The
    /// coroutines and JanusErrorHandler write through it, so Login or Register must set it first.
    /// </summary>
    TextMeshProUGUI activeStatusText;

    // Properties for display the dropdown
    public int dropdownBrowseSpeed = 10;

    // Private properties about storing user account data
    string customID = "";
    bool newsletter;
    bool policy;
    string email = "";
    string password = "";
    string firstName = "";
    string lastName = "";
    string countryCode = "";

    // Private properties about the handling CTAs for error handling
    Color mainTextColor = new Color(44 / 255f, 43 / 255f, 43 / 255f);
    Color errorTextColor = new Color(.8f, 0, 0);
    string passwordCheck;
    public GameObject RegisterPasswordError;
    public GameObject RegisterEmailError;

    // Unity functions
    void OnEnable()
    {
        // Instantialize class variables
        passwordCheck = @"^(?=.*\d)(?=.*[a-z])(?=.*[A-Z]).{8,}$";

        // Populate the country dropdown with country data
        LoginCountryCodeLookup.LoadCountryCodes();
        // The lookup must be loaded before the dropdown is filled from countryCodeListings.
        SetupCountryCodeDropdown();

        // Initialize the fields to be on to make it easier in working with them
        LoginFieldsToggle(true);
        // Fields are enabled first so the button checks below see the current inputs rather than a
        // disabled form.
        RegisterFieldsToggle(true);
        SignupFieldsToggle(true);

        // Set button state depending on if the fields they require are wholly entered
        if (loginButton != null)
        {
            loginButton.interactable = LoginButtonInteractive();
        }

        if (registerButton != null)
        {
            registerButton.interactable = RegisterButtonInteractive();
        }
    }



    //FUNCTIONS
    //------
    void SetupCountryCodeDropdown()
    {
        countryCodeDropdown.ClearOptions();
        countryCodeDropdown.AddOptions(new List<string> { "Select country" });
        countryCodeDropdown.AddOptions(new List<string> { "USA" });
        countryCodeDropdown.AddOptions(new List<string> { "UNITED KINGDOM" });
        foreach (LoginCountryCodeLookup.CountryCodeListing listing in LoginCountryCodeLookup.countryCodeListings)
        {
            if (listing.countryName != "UNITED KINGDOM" && listing.countryName != "USA")
            {
                countryCodeDropdown.AddOptions(new List<string> { listing.countryName });
            }
        }
    }

    /*----
     * Functions to handle the fields and buttons on the form
     * This activates and deactivates certain fields and activates the Log In button when the user
     * has fully inputted all their validated data
    -------------------------------------- */

    public void GoToSignUpPage()
    {
        signupPage.SetActive(true);
        loginPage.SetActive(false);
        registerPage.SetActive(false);
        CSPage.SetActive(false);
        emailDetailsTextInput.text = string.Empty;
        detailsStatusText.text = string.Empty;
    }
    public void GoToLoginPage()
    {
        loginPage.SetActive(true);
        signupPage.SetActive(false);
        registerPage.SetActive(false);
        CSPage.SetActive(false);
        // The email was already checked on the signup page, so it is shown locked rather than
        // typed again.
        emailTextInput.text = email;
        emailTextInput.interactable = false;
        passwordTextInput.text = string.Empty;
    }
    /// <summary>
    /// Shows the CS page with the PlayFab ID, for an account whose status response carries a
    /// playfab attribute.
    /// </summary>
    public void GoToCSPage()
    {
        loginPage.SetActive(true);
        signupPage.SetActive(false);
        registerPage.SetActive(false);
        CSPage.SetActive(true);

        // Update status for the CS agent
        playfabIdText.text = "Playfab ID: " + SaveData.playFabID;
    }
    public void GoToRegisterPage()
    {
        registerPage.SetActive(true);
        signupPage.SetActive(false);
        loginPage.SetActive(false);
        CSPage.SetActive(false);
        registerFirstNameInput.text = string.Empty;
        registerLastNameInput.text = string.Empty;
        registerEmailInput.text = email;
        registerEmailInput.interactable = false;
        registerPasswordInput.text = string.Empty;
        countryCodeDropdown.value = 0;
        ageToggle.isOn = false;
        policyToggle.isOn = false;
        newsletterToggle.isOn = false;
    }
    public void CheckLoginButton()
    {
        // Editing any field clears a previous error message.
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
    bool LoginButtonInteractive()
    {
        if (string.IsNullOrWhiteSpace(emailTextInput.text))
        {
            return false;
        }
        if (string.IsNullOrWhiteSpace(passwordTextInput.text))
        {
            return false;
        }
        return true;
    }

    bool RegisterButtonInteractive()
    {
        if (string.IsNullOrWhiteSpace(registerFirstNameInput.text))
        {
            return false;
        }
        if (string.IsNullOrWhiteSpace(registerLastNameInput.text))
        {
            return false;
        }
        if (string.IsNullOrWhiteSpace(registerEmailInput.text))
        {
            return false;
        }
        if (string.IsNullOrWhiteSpace(registerPasswordInput.text))
        {
            return false;
        }
        // Index 0 is the placeholder, so a real country must be picked.
        if (countryCodeDropdown.value == 0)
        {
            return false;
        }
        if (!ageToggle.isOn)
        {
            return false;
        }
        if (!policyToggle.isOn)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// These toggles are used around each request: fields are disabled while it runs and re-enabled
    /// on every failure or early exit.
    /// </summary>
    void SignupFieldsToggle(bool active)
    {
        emailDetailsTextInput.interactable = active;
        checkEmailStatusButton.interactable = active;
    }
    void LoginFieldsToggle(bool active) 
    {
        emailTextInput.interactable = active;
        passwordTextInput.interactable = active;
        loginButton.interactable = active;
    }

    void RegisterFieldsToggle(bool active)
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

    /*-----
     * Functions to call the Janus Post Data, Janus Get Status, Normal Login and CS Login
     *  Coroutines to make sure we collect the data gracefully between WebGL and PC builds
    ------------------ */

    public void GetEmailDetails()
    {
        // Kept in a field because later steps (login page prefill, registration) reuse it.
        email = emailDetailsTextInput.text;
        detailsStatusText.color = mainTextColor;
        detailsStatusText.text = "Checking... please wait a moment.";
        SignupFieldsToggle(false);

        StartCoroutine(EmailStatusAttempt());
    }
    public void Login()
    {
        // Assign the email and password user-inputted data to local variables
        email = emailTextInput.text;
        password = passwordTextInput.text;
        activeStatusText = loginStatusText;

        // Let the user know we're waiting for it to go fully loaded
        activeStatusText.color = mainTextColor;
        activeStatusText.text = "Logging you in ... please wait a moment.";
        LoginFieldsToggle(false);

        StartCoroutine(LoginAttempt());
    }
    public void Register()
    {
        // No account creations on the development title
        if (PlayFabSettings.TitleId.Equals(LoginConfig.DevTitleID))
        {
            activeStatusText = registerStatusText;
            activeStatusText.text = "Registration is not supported on current environment";
            return;
        }

        // Get information from the form data
        email = registerEmailInput.text;
        password = registerPasswordInput.text;
        firstName = registerFirstNameInput.text;
        lastName = registerLastNameInput.text;
        // Maps the shown country name back to its code. An empty result is rejected in
        // RegisterAttempt.
        countryCode = LoginCountryCodeLookup.GetCountryCodeByName(countryCodeDropdown.options[countryCodeDropdown.value].text);
        newsletter = newsletterToggle.isOn;
        policy = policyToggle.isOn;

        // Update display with hanging message
        activeStatusText = registerStatusText;
        activeStatusText.color = mainTextColor;
        activeStatusText.text = "Creating your free membership ...";

        // Creates a new Janus account
        RegisterFieldsToggle(false);
        StartCoroutine(RegisterAttempt());
    }

    IEnumerator<UnityWebRequestAsyncOperation> EmailStatusAttempt()
    {
        // Check that we are still online
        if (IsInternetConnectionLost()) { SignupFieldsToggle(true); yield break; }
        Debug.Log("In coroutine to check email status");

        // Gets us prepared for the POST request to the Details endpoint
        List<IMultipartFormSection> details_formData = new List<IMultipartFormSection>
        {
            new MultipartFormDataSection("email", email)
        };
        byte[] details_boundary = UnityWebRequest.GenerateBoundary();

        // Assigns the request as a POST request and sends it
        using var detailsRequest = UnityWebRequest.Post(LoginConfig.AnonymousStatusRequest + LoginConfig.clientID, details_formData, details_boundary);

        Debug.Log("Request posted");
        // Gets the respond back to the POST request
        yield return detailsRequest.SendWebRequest();

        // If unable to call the endpoint, alert the user of an error
        if (detailsRequest.isNetworkError || detailsRequest.isHttpError) {
            Debug.Log("Request error: " + detailsRequest.downloadHandler.text);
            SignupFieldsToggle(true);
            detailsStatusText.text = "Sorry, an error occurred. Please double check your information and try again. If the problem persists, please email help@support.example";
        }

        else {
            // Reactivate forms and buttons for login and CS pages
            SignupFieldsToggle(true);
            Debug.Log("Request success: " + detailsRequest.downloadHandler.text);

            AnonUserDetailsResponse responseJSON = JsonUtility.FromJson<AnonUserDetailsResponse>(detailsRequest.downloadHandler.text);
            // "registered", "subscriber" and "free" count as existing accounts. Any other status,
            // including an empty one, goes to registration.
            string status = responseJSON.item.status;
            if (status == "registered" || status == "subscriber" || status == "free") {
                // An existing account whose first attribute has a playfab value goes to the CS
                // page. All other existing accounts get the normal login page.
                if (responseJSON.item.attributes.Count > 0 && responseJSON.item.attributes[0].playfab != null) {
                    GoToCSPage();
                }
                else {
                    GoToLoginPage();
                }
            }
            else {
                // Register
                GoToRegisterPage();
            }
        }

    }

    /// <summary>
    /// registered is true only when called right after a successful registration. It picks which
    /// form to re-enable, and it leaves out "pst" because RegisterAttempt already sent the ticket.
    /// </summary>
    IEnumerator<UnityWebRequestAsyncOperation> LoginAttempt(bool registered = false)
    {
        // Check that we are still online
        if (IsInternetConnectionLost()) { if (registered) RegisterFieldsToggle(true); else LoginFieldsToggle(true); yield break; }

        Debug.Log("In coroutine to login");

        // The form data and header requirents for submitting .../login, a POST request
        List<IMultipartFormSection> login_formData = new List<IMultipartFormSection>
        {
            new MultipartFormDataSection("username", email),
            new MultipartFormDataSection("password", password),
            new MultipartFormDataSection("response_type", "token"),
        };
        if (!registered) login_formData.Add(new MultipartFormDataSection("pst", SaveData.playerSessionTicket));

        byte[] login_boundary = UnityWebRequest.GenerateBoundary();

        // This is passed to the HTTP error and can help debugging
        using var loginRequest = UnityWebRequest.Post(LoginConfig.LoginRequest + LoginConfig.clientID, login_formData, login_boundary);

        Debug.Log("Request posted");
        // Wait for the request to come back and process accordingly
        yield return loginRequest.SendWebRequest();

        //Check to see if anything went wrong within the request
        if (loginRequest.isNetworkError || loginRequest.isHttpError)
        {
            Debug.Log("Request error");
            if (registered) RegisterFieldsToggle(true); else LoginFieldsToggle(true);

            // 'downloadHandler.text' is the response and should have details about what if any errors occured from the call
            // This is to display errors on the Login and Register pages
            JanusErrorHandler(loginRequest.downloadHandler.text);
        }

        else
        {
            Debug.Log("Request success");
            // This will get the Custom ID (inside attributes in .../status response) which we will add to PlayerPrefs to save for logging into Portal
            JanusSuccessfulLoginResponse loginResponse = JsonUtility.FromJson<JanusSuccessfulLoginResponse>(loginRequest.downloadHandler.text);
            // Inform the user that we're about to log in to Playfab
            activeStatusText.text = "Logging in...";

            // Set the global variable customID so we can use the anon_ custom id later in change password functionality
            customID = loginResponse.custom_id;
            // SAVING DATA
            PlayerPrefs.SetString("CustomID", customID);
            PlayerPrefs.SetString("OauthToken", loginResponse.access_token);
            PlayerPrefs.SetString("TitleID", PlayFabSettings.TitleId);
            PlayerPrefs.SetInt("SignedInWithDeviceID", 0); // treat anon custom_id as normal for now, just set to false

            // CreateAccount is false, so the custom ID must already exist on PlayFab. Otherwise
            // the error callback fires.
            PlayFabLogin(false);
        }
    }

    IEnumerator<UnityWebRequestAsyncOperation> RegisterAttempt()
    {
        // Check that we are still online
        if (IsInternetConnectionLost()) { RegisterFieldsToggle(true); yield break; }

        List<IMultipartFormSection> register_formData = new List<IMultipartFormSection>();
        byte[] register_boundary;

        // Any throw here aborts before a request is sent. An ArgumentException from building a
        // form section goes to the first catch; the explicit checks below go to the second.
        try
        {
            // Gathers all the data to submit in POST request
            register_formData.Add(new MultipartFormDataSection("email", email));
            register_formData.Add(new MultipartFormDataSection("password", password));
            register_formData.Add(new MultipartFormDataSection("first_name", firstName));
            register_formData.Add(new MultipartFormDataSection("last_name", lastName));
            register_formData.Add(new MultipartFormDataSection("permissions", BuildPermissionsJSON()));
            register_formData.Add(new MultipartFormDataSection("billing_address", BuildCountryCodeJSON()));
            register_formData.Add(new MultipartFormDataSection("pst", SaveData.playerSessionTicket));

            // Also catches a name the lookup could not map, which leaves countryCode empty.
            if ((countryCodeDropdown.value <= 0) || (countryCode == ""))
            {
                throw new System.MissingFieldException("You must specify a country code.");
            }
            if (!ageToggle.isOn)
            {
                throw new System.MissingFieldException("You must certify that you are at least 13 years of age.");
            }
            if (!policyToggle.isOn)
            {
                throw new System.MissingFieldException("You must agree to the terms and conditions.");
            }
        }
        catch (ArgumentException)
        {
            RegisterFieldsToggle(true);
            activeStatusText.color = errorTextColor;
            activeStatusText.text = "Some required information is missing. Please enter all of the required information.";
            yield break;
        }
        catch (System.MissingFieldException e)
        {
            RegisterFieldsToggle(true);
            activeStatusText.color = errorTextColor;
            activeStatusText.text = "Some required information is either missing or invalid.\n" + e.Message;
            yield break;
        }

        // Validates password
        if (!PasswordRegCheck(password))
        {
            RegisterFieldsToggle(true);
            activeStatusText.color = errorTextColor;
            RegisterPasswordError.SetActive(true);
            activeStatusText.text = "Password must be at least 8 characters including at least one capital letter and one number.";
            yield break;
        }

        // Creates the post request
        register_boundary = UnityWebRequest.GenerateBoundary();
        using var registerRequest = UnityWebRequest.Post(LoginConfig.RegisterRequest + LoginConfig.clientID, register_formData, register_boundary);
        // Sends the post request and waits for a response back
        yield return registerRequest.SendWebRequest();

        //Check to see if anything went wrong within the request
        if (registerRequest.isNetworkError || registerRequest.isHttpError)
        {
            RegisterFieldsToggle(true);
            // 'downloadHandler.text' is the response and should have details about what if any errors occured from the call
            // This is to display errors on the Login and Register pages
            JanusErrorHandler(registerRequest.downloadHandler.text);
        }
        else
        {
            activeStatusText.color = mainTextColor;
            activeStatusText.text = "Logging you in ... please wait a moment.";

            // A new account is logged in straight away with the same email and password.
            StartCoroutine(LoginAttempt(true));
        }
    }

    bool PasswordRegCheck(string password)
    {
        MatchCollection passwordMatches;
        passwordMatches = Regex.Matches(password, passwordCheck, RegexOptions.IgnorePatternWhitespace);
        if (passwordMatches.Count > 0)
        { return true; }
        else
        {return false;}
    }


    /// <summary>
    /// Only detects the device having no network at all. A reachable network with an unreachable
    /// server still fails later as a request error.
    /// </summary>
    static bool IsInternetConnectionLost()
    {
        bool connectionLost = Application.internetReachability == NetworkReachability.NotReachable;
        if (connectionLost) CommonModalPopups.DisplayInternetLostModal();
        return connectionLost;
    }



    void JanusErrorHandler(string downloadText)
    {
        // A body that is empty or no error JSON (e.g. after a network error) gets the generic message
        LoginErrorWrapper responseWrapper = null;
        try
        {
            responseWrapper = JsonUtility.FromJson<LoginErrorWrapper>(downloadText);
        }
        catch (ArgumentException)
        {
        }
        // A body that fails to parse, or lacks an error object, leaves errorType null and falls to
        // the default message.
        string errorType = responseWrapper?.error?.type;
        string errorMessage = responseWrapper?.error?.message;

        switch (errorType)
        {
            case "HTTPForbidden":
                activeStatusText.color = errorTextColor;
                activeStatusText.text = "Incorrect email or password. Please try again.";
                break;
            case "CustomerAlreadyRegistered":
                activeStatusText.color = errorTextColor;
                activeStatusText.text = "There is already a membership registered with this email address.";
                break;
            // The generic text is set first. The more specific email message replaces it only when
            // the details include an email entry.
            case "Invalid":
                // Handle any validation errors
                activeStatusText.color = errorTextColor;
                activeStatusText.text = "Some required information is either missing or invalid. Please try again.";
                if (responseWrapper.error.details != null) { 

                    if (responseWrapper.error.details.email != null) {    
                        activeStatusText.text = "Please enter a valid email address.";
                        RegisterEmailError.SetActive(true);
                    }    
                }
                break;
            default:
                activeStatusText.color = errorTextColor;
                activeStatusText.text = "Sorry, an error occurred. Please try again and if the problem persists, please email help@support.example";
                break;
        }
    }

    string BuildPermissionsJSON()
    {
        // The numeric and string values are sent as they stand.
        LoginPermissions permissions = new LoginPermissions();
        permissions.permission_number = 110000;
        permissions.result = "U";

        if (newsletterToggle != null)
        {
            permissions.result = newsletterToggle.isOn ? "C" : "U";
        }

        permissions.preDASHchecked = 0;
        permissions.page_number = 110012;
        permissions.page_question_status_number = 110020;
        permissions.source = "jl542";

        // Convert to JSON
        string permissionsJSON = JsonUtility.ToJson(permissions).Replace("DASH", "-"); // work around for illegal characters in field names
        permissionsJSON = permissionsJSON.Insert(0, "[");
        return permissionsJSON.Insert(permissionsJSON.Length, "]");
    }

    string BuildCountryCodeJSON()
    {
        LoginCountryCode newCountryCode = new LoginCountryCode();
        newCountryCode.country = countryCode;
        return JsonUtility.ToJson(newCountryCode);
    }

    private void PlayFabLogin(bool createAccount)
    {
        LoginWithCustomIDRequest request = new LoginWithCustomIDRequest { CustomId = customID, CreateAccount = createAccount };
        // Success stores the session; failure re-enables the form.
        PlayfabUtils.LoginWithCustomID(request, OnLoginSuccess, OnPlayerPrefErrorLoading);
    }

    private void OnLoginSuccess(LoginResult result)
    {
        SaveData.playFabID = result.PlayFabId;
        // This ticket is what LoginAttempt and RegisterAttempt later send as "pst".
        SaveData.playerSessionTicket = result.SessionTicket;
        EventManager.instance.DispatchEvent("onLoginSuccessful", new { });
        GoToLoader();
    }

    private void OnPlayerPrefErrorLoading(PlayFabError result)
    {
        // The visible page decides which form to unlock, since this callback serves both the login
        // and the post-registration paths.
        if (registerPage.activeSelf) RegisterFieldsToggle(true); else LoginFieldsToggle(true);
        activeStatusText.color = errorTextColor;
        activeStatusText.text = "Sorry, an error occurred. Please try again and if the problem persists, please email help@support.example";
    }

    void GoToLoader()
    {
        // Both step lists are handed to LoaderManager, with Portal as the next scene.
        LoaderSettings loaderSettings = new LoaderSettings
        {
            loaderPreset = LoaderPreset.PORTAL,
            nextScenes = new string[] { "Portal" },
            loaderFunctionsAsync = new List<LoaderStep>() { new LoaderStep(LoaderManager.getTitleData), new LoaderStep(LoaderManager.getUserReadOnlyData), new LoaderStep(LoaderManager.getPlayerProfile) },
            loaderFunctionsSync = new List<LoaderStep>() { new LoaderStep(LoaderManager.getItemCatalog), new LoaderStep(LoaderManager.getUserInventory), new LoaderStep(LoaderManager.getRemoteWishlist) }
        };

        LoaderManager.instance.Load(loaderSettings);

     
    }
}
