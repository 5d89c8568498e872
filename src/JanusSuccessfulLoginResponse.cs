/// <summary>
/// Serializable holder for a login reply's status, access token and two ids.
/// </summary>
[System.Serializable]
public class JanusSuccessfulLoginResponse
{
    public string status;
    public string access_token;
    public string custom_id;
    public string playfab_id;
}
