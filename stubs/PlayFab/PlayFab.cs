// Stands in for the PlayFab client SDK: PlayFabClientAPI (answered by PlayFabServer on the player loop),
// PlayFabSettings, PlayFabError and the error codes the game checks.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
    }

    public enum PlayFabErrorCode
    {
        /// <summary>
        /// Only these codes exist, numbered 0 to 6 in order; in the SDK each member carries its own
        /// fixed service number, so their integer values differ.
        /// </summary>
        ServiceUnavailable, NotAuthenticated, EntityTokenInvalid, InsufficientFunds, AccountNotFound, ItemNotFound, WrongPrice,
    }

    public class PlayFabError
    {
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        /// <summary>
        /// Returns just the message, or an empty string when it is null; the SDK's report also
        /// names the API endpoint and adds any error details.
        /// </summary>
        public string GenerateErrorReport() => ErrorMessage ?? "";
    }

    public static class PlayFabClientAPI
    {
        public static void ResetState() => PlayFabServer.Reset();

        public static void LoginWithCustomID(LoginWithCustomIDRequest r, Action<LoginResult> ok, Action<PlayFabError> fail) => Call(ok, fail, () => PlayFabServer.Login(r));
        public static void GetPlayerProfile(GetPlayerProfileRequest r, Action<GetPlayerProfileResult> ok, Action<PlayFabError> fail) => Call(ok, fail, () => PlayFabServer.GetPlayerProfile(r));
        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest r, Action<UpdateUserTitleDisplayNameResult> ok, Action<PlayFabError> fail) => Call(ok, fail, () => PlayFabServer.UpdateDisplayName(r));
        public static void GetTitleData(GetTitleDataRequest r, Action<GetTitleDataResult> ok, Action<PlayFabError> fail) => Call(ok, fail, () => PlayFabServer.GetTitleData(r));
        public static void GetUserReadOnlyData(GetUserDataRequest r, Action<GetUserDataResult> ok, Action<PlayFabError> fail) => Call(ok, fail, () => PlayFabServer.GetUserData(r, true));
        public static void GetUserData(GetUserDataRequest r, Action<GetUserDataResult> ok, Action<PlayFabError> fail) => Call(ok, fail, () => PlayFabServer.GetUserData(r, false));
        public static void UpdateUserData(UpdateUserDataRequest r, Action<UpdateUserDataResult> ok, Action<PlayFabError> fail) => Call(ok, fail, () => PlayFabServer.UpdateUserData(r));
        public static void GetUserInventory(GetUserInventoryRequest r, Action<GetUserInventoryResult> ok, Action<PlayFabError> fail) => Call(ok, fail, () => PlayFabServer.GetUserInventory());
        public static void GetCatalogItems(GetCatalogItemsRequest r, Action<GetCatalogItemsResult> ok, Action<PlayFabError> fail) => Call(ok, fail, () => PlayFabServer.GetCatalogItems(r));
        public static void GetStoreItems(GetStoreItemsRequest r, Action<GetStoreItemsResult> ok, Action<PlayFabError> fail) => Call(ok, fail, () => PlayFabServer.GetStoreItems(r));
        public static void PurchaseItem(PurchaseItemRequest r, Action<PurchaseItemResult> ok, Action<PlayFabError> fail) => Call(ok, fail, () => PlayFabServer.PurchaseItem(r));
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest r, Action<ExecuteCloudScriptResult> ok, Action<PlayFabError> fail) => Call(ok, fail, () => PlayFabServer.ExecuteCloudScript(r));
        public static void WritePlayerEvent(WriteClientPlayerEventRequest r, Action<WriteEventResponse> ok, Action<PlayFabError> fail) => Call(ok, fail, () => PlayFabServer.WritePlayerEvent(r));
        public static void GetPlayerStatistics(GetPlayerStatisticsRequest r, Action<GetPlayerStatisticsResult> ok, Action<PlayFabError> fail) => Call(ok, fail, () => PlayFabServer.GetPlayerStatistics(r));
        public static void GetTitleNews(GetTitleNewsRequest r, Action<GetTitleNewsResult> ok, Action<PlayFabError> fail) => Call(ok, fail, () => PlayFabServer.GetTitleNews(r));

        // The request is served now; the answer (a copy, as if sent over the wire) comes on the next frame.
        static void Call<T>(Action<T> ok, Action<PlayFabError> fail, Func<T> serve)
        {
            T result = default;
            PlayFabError error = null;
            try { result = JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(serve())); }
            catch (PlayFabServer.Failure f) { error = f.Error; }
            EngineHost.Post(() => { if (error == null) ok?.Invoke(result); else fail?.Invoke(error); });
        }
    }
}

// Namespaces the game imports without using a member from them.
namespace PlayFab.CloudScriptModels { internal class Unused { } }
namespace PlayFab.AuthenticationModels { internal class Unused { } }
namespace PlayFab.MultiplayerModels { internal class Unused { } }
