using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Net;


public static class JanusClient {
    public static string domain = "https://stage.api.ecards.example/simple";
    public static string clientId = "YOUR_CLIENT_ID";
    public static string cottageProductNumber = "3511322";

    // Static GET method
    public static UnityWebRequest makeGet(string uri, Dictionary<string, string> qsParams=null)
    {
        // Combine the uri, queryParams and domain and return a UnityWebRequest
        // e.g. https://api.ecards.example/items?client_id=xxx&oauth_token=yyy
        string url = makeFullUrl(uri, qsParams);
        // Only the part before '?' is logged, so query values such as oauth_token stay out of the
        // log.
        Debug.Log("Request url GET: " + url.Split('?')[0]);
        return UnityWebRequest.Get(url);
    }

    // Static POST method
    public static UnityWebRequest makePost(string uri, Dictionary<string,string> postParams, Dictionary<string, byte[]> fileParams=null)
    {
        // Make a UnityWebRequest POST with the correct body
        // e.g. the content would be a POST with oauth_token=yyy
        // We could also attach a file as type byte[] using the fileParams and set the "content-type" to "multipart/form-data"
        // We would need to create a form section to enable multipart/form-data, with the fileParams in one section.
        // For this set of API functions, we need to attach any fileParams to a POST request with only the
        // content-type changing. Beware: all POST requests to upload files must be multipart form data.
        string url = makeFullUrl(uri);
        Debug.Log("Request url POST: " + url);
        WWWForm postBody = makePostBody(postParams, fileParams);
        return UnityWebRequest.Post(url, postBody);
    }

    /// <summary>
    /// Absolute URLs, those starting with "http" or "//", are returned untouched, with no client_id
    /// or query added; the outbox URL is sent this way. Relative paths use LoginConfig.Domain and
    /// LoginConfig.clientID, not the fields of this class.
    /// </summary>
    public static string makeFullUrl(string uri, Dictionary<string, string> qsParams=null)
    {
        // Return string (e.g. "https://stage.api.ecards.example/membership?client_id=xxx&oauth_token=yyy")
        if (uri.StartsWith("http") || uri.StartsWith("//")){
            return uri;
        } 
        string query = makeQueryString(qsParams);
        return LoginConfig.Domain + uri + "?client_id=" + LoginConfig.clientID + "&" + query;
    }

    public static string makeQueryString(Dictionary<string,string> qsParams=null)
    {
        // Otherwise, get query string from qsParams
        if (qsParams == null)
        {
            return "";
        }
        // e.g. "client_id=xxx&oauth_token=yyy"
        List<string> keyvalues = new List<string>();
        foreach(KeyValuePair<string, string> entry in qsParams)
        {
            // Only the values are URL-encoded; keys are added as they are.
            string value = System.Net.WebUtility.UrlEncode(entry.Value);
            keyvalues.Add(entry.Key + "=" + value);
        }
        return string.Join("&", keyvalues);
    }

    /// <summary>
    /// requestParams must not be null. Once binary data is added, WWWForm sends the body as
    /// multipart/form-data.
    /// </summary>
    public static WWWForm makePostBody(Dictionary<string,string> requestParams, Dictionary<string, byte[]> fileParams=null)
    {
        // Create a WWWForm called form that we can attach fields to via form.AddField and file Parameters via form.AddBinary
        // Apply all of the requestParams to the form
        // If fileParams isn't null, apply all of the files to the form
        WWWForm formFields = new WWWForm();
        foreach (KeyValuePair<string, string> entry in requestParams)
        {
            formFields.AddField(entry.Key, entry.Value);
        }

        if (fileParams != null)
        {
            foreach (KeyValuePair<string, byte[]> entry in fileParams)
            {
                formFields.AddBinaryData(entry.Key, entry.Value);
            }
        }

        return formFields;
    }

}
