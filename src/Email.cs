using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Networking;
using System;

/// <summary>
/// One static flag per step. doRequest resets all three, and each step runs only if the step before
/// it set its flag.
/// </summary>
public class EmailStepsTracker
{
    public static bool gotDetails = false;
    public static bool uploadedImage = false;
    public static bool sentEmail = false;
}

public class Email : MonoBehaviour
{
    public TMP_InputField senderNameInput;
    public TMP_InputField recipientNameInput;
    public TMP_InputField recipientEmailInput;
    public TMP_Text output;

    public GameObject InputFields;
    public GameObject ConfirmTextModal;
    public GameObject OKButton;

    public WritingDeskManager writingDeskManager;

    public WritingDeskEcardRewards RewardsScript;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void ClearValues()
    {
        InputFields.SetActive(true);
        ConfirmTextModal.SetActive(false);
        OKButton.SetActive(false);
        output.text = "";
        senderNameInput.text = "";
        recipientNameInput.text = "";
        recipientEmailInput.text = "";
    }

    public void sendEmailCombined()
    {
        StartCoroutine(doRequest());
    }

    /// <summary>
    /// A failed step leaves its flag false, so the later steps are skipped and that step's error
    /// text stays on screen.
    /// </summary>
    IEnumerator doRequest() {
        EmailStepsTracker.gotDetails = false;
        EmailStepsTracker.uploadedImage = false;
        EmailStepsTracker.sentEmail = false;

        yield return getDetails();
        if (EmailStepsTracker.gotDetails)
        {
            yield return uploadImage();
        }
        if (EmailStepsTracker.uploadedImage)
        {
            yield return sendEmail();
        }
        if (EmailStepsTracker.sentEmail)
        {
            output.text = "Your greeting has been sent!";
        }
    }

    IEnumerator getDetails() {
        output.text = "Gathering details...";
        InputFields.SetActive(false);
        ConfirmTextModal.SetActive(true);
        OKButton.SetActive(false);

        // This function makes a call to get the user details
        // We need to attach the oauth token to get user details 
        Dictionary<string, string> qsParams = new Dictionary<string, string>
        {
            {"oauth_token", JanusUser.authToken}
        };
        // The token goes in the query string, and makeGet keeps the query out of the log.
        using UnityWebRequest www = JanusClient.makeGet("/user", qsParams);

        // Send it off to Janus to get the user details
        yield return www.SendWebRequest();

        if(www.isNetworkError || www.isHttpError) {
            output.text = "We experienced some technical difficulties.\nPlease try again";
            OKButton.SetActive(true);
        } else {
            // We need to deserialize the returned JSON based on the structure that WE KNOW about:
            // e.g. { "rels": { "outbox": "..."},  "item": {"id": "386", ...} }
            EmailStepsTracker.gotDetails = true;
            DetailsResponse detailsResponse = JsonUtility.FromJson<DetailsResponse>(www.downloadHandler.text);
            // Save the users details 
            JanusUser.outboxUrl = detailsResponse.rels.outbox;

            JanusUser.username = detailsResponse.item.first_name;
            JanusUser.email = detailsResponse.item.email;
        }
    }

    IEnumerator uploadImage() {
        output.text = "Uploading message...";

        // Get PNG from Image asset
        byte[] pngBytes = writingDeskManager.GenerateOutputTexture().EncodeToPNG();
        
        // The uploadImage endpoint expects an authentication token as a
        // request parameter and the file to be uploaded (as bytes) under the
        // "file" parameter.
        Dictionary<string, string> postParams = new Dictionary<string, string>
        {
            { "oauth_token", JanusUser.authToken }
        };
        Dictionary<string, byte[]> fileParams = new Dictionary<string, byte[]>
        {
            { "file", pngBytes }
        };

        // The PNG goes under the "file" key, so the request is multipart form data.
        using UnityWebRequest www = JanusClient.makePost("/upload/image", postParams, fileParams);

        yield return www.SendWebRequest();
        
        // Process the response of the upload request, we need the download URL
        // for the email call, so save it here
        if (www.isNetworkError || www.isHttpError)
        {
            output.text = "We experienced some technical difficulties. Please try again";
            OKButton.SetActive(true);
        }
        else
        {
            EmailStepsTracker.uploadedImage = true;
            UploadImageResponse imageResponse = JsonUtility.FromJson<UploadImageResponse>(www.downloadHandler.text);
            JanusUser.uploadedImageUrl = imageResponse.rels.download;
        }
    }

    IEnumerator sendEmail() {
        output.text = "Sending email...";

        // Each value is escaped because it is spliced into the hand-built JSON strings below.
        string senderName = EscapeJson(senderNameInput.text);
        string recName = EscapeJson(recipientNameInput.text);
        string recEmail = EscapeJson(recipientEmailInput.text);
        // Build the json strings
        // The string should look like: "{"senderNameInput.text": "mailto: JanusUser.email}"
        String sender = "{\"" + senderName + "\": \"mailto:" + EscapeJson(JanusUser.email) + "\"}";
        // The string should look like: [{"recNameInput.text": "mailto: recEmailInput.text"}]
        String recipients = "[{\"" + recName + "\": \"mailto:" + recEmail + "\"}]";
        // The string should look like: {"1688": JanusUser.uploadedImageUrl}
        String personalizations = "{\"1688\": \"" + EscapeJson(JanusUser.uploadedImageUrl) + "\"}";

        Dictionary<string, string> postParams = new Dictionary<string, string>
        {
            { "product_number", JanusClient.cottageProductNumber },
            { "cc_sender", "0" },
            { "sender", sender},
            { "recipients", recipients},
            { "personalizations", personalizations}
        };
       
        // Attach those params to the POST to the user's outbox url
        using UnityWebRequest www = JanusClient.makePost(JanusUser.outboxUrl, postParams);

        yield return www.SendWebRequest();
        
        if (www.isNetworkError || www.isHttpError)
        {
            output.text = "We experienced some technical difficulties. Please try again";
            OKButton.SetActive(true);
        }
        else
        {
            EmailStepsTracker.sentEmail = true;
            output.text = "Your greeting has been sent!";
            OKButton.SetActive(true);
            // The reward is requested only after the send succeeds.
            RewardsScript.ShowAndReward();
        }
    }

    /// <summary>
    /// Backslashes are doubled before quotes are escaped; in the other order the backslashes added
    /// for quotes would be doubled too. Null or empty input is returned unchanged.
    /// </summary>
    static string EscapeJson(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }
        return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
    }
}
