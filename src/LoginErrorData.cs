/*
 * Serializable shapes JsonUtility reads from an error response: a wrapper, its type and message,
 * and optional email details.
 */
using UnityEngine;

[System.Serializable]
public class LoginErrorData
{
    public string message;
    public string type;
    public LoginErrorDetails details;
}

[System.Serializable]
public class LoginErrorWrapper
{
    public LoginErrorData error;
}

[System.Serializable]
public class LoginErrorDetails
{
    public string email;
}
