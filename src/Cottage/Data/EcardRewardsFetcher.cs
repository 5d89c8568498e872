/*
 * Calls two PlayFab cloud script functions, one that fetches reward notifications and one that
 * claims a reward by its id, and hands each successful result to the caller's onSuccess callback.
 * A failed claim goes through PlayfabUtils.ErrorHandler with a closure that repeats the same
 * claim, so a retry sends the same id and callbacks.
 */
using PlayFab.ClientModels;

namespace Cottage.Data
{
    public static class EcardRewardsFetcher
    {
        public static void GetRewardsNotifications(System.Action<ExecuteCloudScriptResult> onSuccess = null)
        {
            PlayfabUtils.ExecuteCloudScript(new ExecuteCloudScriptRequest()
            {
                FunctionName = "getNotifications"
            }, result =>
            {
                onSuccess?.Invoke(result);
            }, OnError, PlayfabUtils.PlayfabErrorResponseType.OpenModal);

            void OnError(PlayFab.PlayFabError error)
            {
                
            }
     
        }

        public static void ClaimReward(string rewardUuid, System.Action<ExecuteCloudScriptResult> onSuccess = null, System.Action<PlayFab.PlayFabError> onErrorCallback = null, PlayfabUtils.PlayfabErrorResponseType errorResponse = PlayfabUtils.PlayfabErrorResponseType.NoModal)
        {
            // The reward id is sent as an anonymous object whose property name is the parameter
            // name the cloud script receives.
            PlayfabUtils.ExecuteCloudScript(new ExecuteCloudScriptRequest()
            {
                FunctionName = "claimNoticeReward",
                FunctionParameter = new { rewardUuid = rewardUuid }
            }, result =>
            {
                onSuccess?.Invoke(result);
            }, error =>
            { //Modal to retry after error.
                // The retry passes errorResponse on, so later attempts keep what was first asked for.
                PlayfabUtils.ErrorHandler(error, onErrorCallback, () => ClaimReward(rewardUuid, onSuccess, onErrorCallback, errorResponse), errorResponse);
            }, PlayfabUtils.PlayfabErrorResponseType.OpenModal);

        }
    }
}
