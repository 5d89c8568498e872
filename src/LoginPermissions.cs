/*
 * Serializable record that JsonUtility writes for the registration permissions field, with a
 * wrapper that holds an array of these records.
 */
using UnityEngine;

[System.Serializable]
public class LoginPermissions
{
    public int permission_number;
    public string result;
    /// <summary>
    /// Named with "DASH" because a field cannot contain '-'; BuildPermissionsJSON replaces it to
    /// form the key "pre-checked".
    /// </summary>
    public int preDASHchecked;
    public int page_number;
    public int page_question_status_number;
    public string source;
}

[System.Serializable]
public class LoginPermissionsArray
{
    public LoginPermissions[] loginPermissionsList;
}
