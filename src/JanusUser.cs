using System.Collections.Generic;
using UnityEngine;
using System;

// The AuthResponse serialized value should have an access_token field we can access
[Serializable]
public class AuthResponse{
    public string access_token;
}

// The DetailsResponse serialized value should have a Rels and Item field we can access
[Serializable]
public class DetailsResponse {
    public Rels rels;
    public Item item;
}

// We need to deserialize the returned Upload Image JSON as well
[Serializable]
public class UploadImageResponse {
    public Rels rels;
}

// We'll want to extract outbox link for future calls.
[Serializable]
public class Rels {
    public string outbox;
    public string download;
}

// We need id, first_name and email
[Serializable]
public class Item {
    public string first_name;
    public string email;
    public int id;
}

/// <summary>
/// Values persist in PlayerPrefs between sessions, and each getter returns "" when its key is
/// unset.
/// </summary>
public static class JanusUser {
    // A static class is a class that cannot be instantiated and can only contain static members.
    // That can be accessed with JanusUser.method() or JanusUser.field

    public static List<string> allKeys = new List<string>{
         AUTH_TOKEN, EMAIL, USERNAME, OUTBOX_URL, UPLOADED_IMAGE_URL
    };

    /// <summary>
    /// Sets each key to "" instead of deleting it, which the getters read the same as unset.
    /// </summary>
    public static void reset()
    {
        foreach (string key in allKeys)
        {
            PlayerPrefs.SetString(key, "");
        }
    }
    // Storing the user's auth token as "OauthToken" in PlayerPrefs
    public const string AUTH_TOKEN = "OauthToken";
    public static string authToken {
        get {
            return PlayerPrefs.GetString(AUTH_TOKEN, "");
        }
        set {
            PlayerPrefs.SetString(AUTH_TOKEN, value);
        }
    }

    // Store the user's email as "EMAIL"
    public const string EMAIL = "JanusUser.EMAIL";
    public static string email {
        get {
            return PlayerPrefs.GetString(EMAIL, "");
        }
        set {
            PlayerPrefs.SetString(EMAIL, value);
        }
    }

    // Store the user's name as "USERNAME"
    public const string USERNAME = "JanusUser.USERNAME";
    public static string username {
        get {
            return PlayerPrefs.GetString(USERNAME, "");
        }
        set {
            PlayerPrefs.SetString(USERNAME, value);
        }
    }

    // The outbox URL is how we send emails. It will change for every user that logs in.
    public const string OUTBOX_URL = "JanusUser.OUTBOX_URL";
    public static string outboxUrl {
        get {
            return PlayerPrefs.GetString(OUTBOX_URL, "");
        }
        set {
            PlayerPrefs.SetString(OUTBOX_URL, value);
        }
    }

    // The uploadedImageUrl is the URL we get back from the server when we upload an image
    public const string UPLOADED_IMAGE_URL = "JanusUser.UPLOADED_IMAGE_URL";
    public static string uploadedImageUrl {
        get {
            return PlayerPrefs.GetString(UPLOADED_IMAGE_URL, "");
        }
        set {
            PlayerPrefs.SetString(UPLOADED_IMAGE_URL, value);
        }
    }   
}
