/*
 * Shows the writing desk reward panel and calls the "writingDeskReward" cloud script. The script's
 * JSON reply sets the shown reward amount and the cached coin balance, and CloseRewardUI hides the
 * panel again.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PlayFab.ClientModels;
using PlayFab.MultiplayerModels;

public class WritingDeskEcardRewards : MonoBehaviour
{
    public GameObject RewardUI;

    public TMP_Text WDCurrencyUI;

    public void CloseRewardUI()
    {
        RewardUI.SetActive(false);
    }

    public void ShowAndReward()
    {
        RewardUI.SetActive(true);
        WritingDeskRewardCloudScript();
    }

    void WritingDeskRewardCloudScript() 
    {
        PlayfabUtils.ExecuteCloudScript(
            new ExecuteCloudScriptRequest{
                FunctionName = "writingDeskReward"
            },
            result =>
            {
                WritingDeskRewardResponse completedResponse = JsonUtility.FromJson<WritingDeskRewardResponse>(result.FunctionResult.ToString());

                // A reward of 0 or less leaves the currency text as it was, and a currentVC of 0
                // leaves SaveData.fentetiaCoins unchanged.
                if(completedResponse.wdReward > 0)
                {
                    WDCurrencyUI.text = completedResponse.wdReward.ToString();
                }
                
                if (completedResponse.currentVC != 0)
                {
                    SaveData.fentetiaCoins = completedResponse.currentVC;
                }
            },
            null, PlayfabUtils.PlayfabErrorResponseType.OpenModal);
    }


    /// <summary>
    /// These field names must match the keys in the cloud script's JSON reply.
    /// </summary>
    struct WritingDeskRewardResponse
    {
        public int wdReward;
        public int currentVC;
    }
}
