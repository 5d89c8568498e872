/*
 * Asks the server to grant rewards for greeting cards bought by the current user, with a
 * client-side wait between attempts. The coroutine stops quietly unless the stored wait has passed
 * and PlayerPrefs hold an OAuth token and client ID, and the title ID is one of two known
 * environments. A missing user ID is fetched once from the user endpoint and cached. The cloud
 * script call is then issued without waiting for it. Its reply sets the next allowed time through
 * RefreshTimeoutValue, which IsRequestTimeoutComplete reads back on the next run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;

public class PortalECardCheck : MonoBehaviour
{
    private const string THROTTLE_TIMESTAMP_KEY = "GreetingCardBonusCheckTimeoutTimestamp";
    
    [System.Serializable]
    public class UserResponse
    {
        public JANUSUserData item;
        [System.Serializable]
        public class JANUSUserData
        {
            public string id;
        }
    }
    [System.Serializable]
    public class ECardResponse
    {
        public bool updateSuccessful;
        /// <summary>
        /// Minutes until the next check is allowed, passed to RefreshTimeoutValue, so 360 means six
        /// hours.
        /// </summary>
        public float localTimeout = 360f;
    }
    
    /// <summary>
    /// Must be run with StartCoroutine. It suspends only while the user request is in flight and
    /// finishes as soon as the cloud script call is sent.
    /// </summary>
    public static IEnumerator GreetingCardBonusCheck()
    {
        // check if we've reached the client-side timeout threshold
        if (!IsRequestTimeoutComplete()) {
            yield break;
        }
        
        // Get OAuth token
        string OAuthToken = PlayerPrefs.GetString("OauthToken", string.Empty);
        if (string.IsNullOrWhiteSpace(OAuthToken))
        {
            yield break;
        }
        
        // Get JANUS CID (clientID)
        string clientID = PlayerPrefs.GetString("CustomID", string.Empty);
        if (string.IsNullOrWhiteSpace(clientID))
        {
            yield break;
        }

        // Get the JANUS environment domain we're currently using
        string environment = GetEnvironmentDomainEnum(PlayFabSettings.TitleId);
        if (string.IsNullOrWhiteSpace(environment))
        {
            yield break;
        }

        // Retrieve JANUSUserID if it already exists; otherwise make a JANUS api call to retrieve User ID.
        // This value is necessary to determine cards purchased for the current user
        string JANUSUserID = PlayerPrefs.GetString("JANUSUserID", string.Empty);
        if (string.IsNullOrWhiteSpace(JANUSUserID)) {
            // Only the stage and production title IDs map to a domain; any other title ends the
            // coroutine here.
            string environmentDomain = GetEnvironmentDomain(PlayFabSettings.TitleId);
            if (string.IsNullOrWhiteSpace(environmentDomain))
            {
                yield break;
            }
            
            using UnityWebRequest janusRequest = UnityWebRequest.Get(
                $"{environmentDomain}/user?oauth_token={UnityWebRequest.EscapeURL(OAuthToken)}&client_id={UnityWebRequest.EscapeURL(clientID)}"
            );
            // The body is parsed without checking the request result. A failed or malformed reply
            // ends the coroutine either at the parse or at the id check below. The using
            // declaration disposes the request when the coroutine exits.
            yield return janusRequest.SendWebRequest();

            // validate user data
            UserResponse janusResult;
            try {
                janusResult = JsonUtility.FromJson<UserResponse>(janusRequest.downloadHandler.text);
            } catch {
                yield break;
            }
            if (janusResult.item == null || string.IsNullOrWhiteSpace(janusResult.item.id)) {
                yield break;
            }

            JANUSUserID = janusResult.item.id;
            // Cached so that later runs skip the user request.
            PlayerPrefs.SetString("JANUSUserID", JANUSUserID);
        }

        // The client ID and token are URL-escaped here too, as they were for the query string.
        PlayfabUtils.ExecuteCloudScript(
            new ExecuteCloudScriptRequest()
            {
                FunctionName = "updateEcardRewards",
                FunctionParameter = new {
                    clientId = UnityWebRequest.EscapeURL(clientID),
                    oauthToken = UnityWebRequest.EscapeURL(OAuthToken),
                    janusEnv = environment,
                    janusUserID = JANUSUserID
                },
            },
            (ExecuteCloudScriptResult result) =>
            {
                // Request did not complete
                if (result.FunctionResult == null)
                {
                    return;
                }

                ECardResponse response = JsonUtility.FromJson<ECardResponse>(result.FunctionResult.ToString());

                // Only a reply that parses sets a new allowed time. A null FunctionResult keeps
                // the old stored time, so if that time has passed, the next run calls again.
                if (response != null)
                {
                    // Refresh Timeout Value
                    RefreshTimeoutValue(response.localTimeout);
                }
            },
            null,
            PlayfabUtils.PlayfabErrorResponseType.OpenModal
        );
 
    }

    /// <summary>
    /// Returns false only while a stored timestamp parses and lies in the future; an empty or
    /// unparseable value lets the request go. Example: with a stored time of 14:00 and a current
    /// time of 13:50, elapsed is -10 minutes, so it returns false.
    /// </summary>
    private static bool IsRequestTimeoutComplete()
    {
        string lastTimeoutTimestampValue = PlayerPrefs.GetString(THROTTLE_TIMESTAMP_KEY, string.Empty);
        DateTime lastTimeoutTimestamp;
        
        // We've already checked the timestamp once; Validate that it's ready to go
        if (lastTimeoutTimestampValue != string.Empty && DateTime.TryParse(lastTimeoutTimestampValue, out lastTimeoutTimestamp)) {
            TimeSpan elapsedTimeout = DateTime.Now - lastTimeoutTimestamp;
            if (elapsedTimeout <= TimeSpan.Zero) {
                // Greeting Card Check is still on client-side timeout - Don't make request
                return false;
            }
        }
        return true;
    }

    private static void RefreshTimeoutValue(float minutes) {
        // Stores local time plus the given minutes as text in the current culture's format, which
        // DateTime.TryParse reads back using the same culture.
        string lastTimeoutTimestampValue = DateTime.Now
                                                   .AddMinutes(minutes)
                                                   .ToString();
        PlayerPrefs.SetString(THROTTLE_TIMESTAMP_KEY, lastTimeoutTimestampValue);
    }

    private static string GetEnvironmentDomain(string titleId) {
        if (titleId == LoginConfig.StageTitleID) {
            return LoginConfig.stageDomain;
        } else if (titleId == LoginConfig.ProdTitleID) {
            return LoginConfig.productionDomain;
        } else {
            return null;
        }
    }
    
    /// <summary>
    /// Gives the environment name sent to the cloud script, for the same two title IDs that
    /// GetEnvironmentDomain accepts.
    /// </summary>
    private static string GetEnvironmentDomainEnum(string titleId) {
        if (titleId == LoginConfig.StageTitleID) {
            return "stage";
        } else if (titleId == LoginConfig.ProdTitleID) {
            return "prod";
        } else {
            return null;
        }
    }
}
