/*
 * Holds the endpoint URLs for a stage and a production environment, the client id, and three
 * PlayFab title ids. The four properties choose between them by the title id currently set on
 * PlayFabSettings, so changing that setting switches every request URL the login code builds. Only
 * ProdTitleID selects production URLs; the dev and stage title ids, and any other value, both get
 * the stage URLs.
 */
using UnityEngine;
using UnityEngine.Networking;
using PlayFab;

public class LoginConfig 
{
    // Environments:
    public static string stageLoginRequest = "https://stage.api.cardservice.example/simple/oauth?client_id=";
    public static string stageRegisterRequest = "https://stage.api.cardservice.example/simple/register?client_id=";
    public static string stageAnonymousStatusRequest = "https://stage.api.partnerservice.example/simple/user/anonymous?client_id=";
    public static string stageDomain = "https://stage.api.cardservice.example/simple";

    public static string productionLoginRequest = "https://api.cardservice.example/simple/oauth?client_id=";
    public static string productionRegisterRequest = "https://api.cardservice.example/simple/register?client_id=";   
    public static string productionAnonymousStatusRequest = "https://api.partnerservice.example/simple/user/anonymous?client_id=";
    public static string productionDomain = "https://api.cardservice.example/simple";

    // Identifiers:
    public static string clientID = "YOUR_CLIENT_ID";

    // PlayFab title IDs
    public static string DevTitleID = "YOUR_DEV_TITLE_ID";
    public static string StageTitleID = "YOUR_STAGE_TITLE_ID";
    public static string ProdTitleID = "YOUR_PROD_TITLE_ID"; 

    /// <summary>
    /// The comparison runs on each read rather than once, so a request built after the environment
    /// dropdown changes the title id picks up the new environment.
    /// </summary>
    public static string LoginRequest 
    {
        get {
            return PlayFabSettings.TitleId == ProdTitleID ? productionLoginRequest : stageLoginRequest;
        }
    }
    public static string RegisterRequest 
    {
        get {
            return PlayFabSettings.TitleId == ProdTitleID ? productionRegisterRequest : stageRegisterRequest;
        }
    }
    public static string AnonymousStatusRequest
    {
        get {
            return PlayFabSettings.TitleId == ProdTitleID ? productionAnonymousStatusRequest : stageAnonymousStatusRequest;
        }
    }
    public static string Domain
    {
        get {
            return PlayFabSettings.TitleId == ProdTitleID ? productionDomain : stageDomain;
        }
    }
}
