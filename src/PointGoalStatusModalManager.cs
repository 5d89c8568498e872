/*
 * Shows the player's daily point-goal progress each time the popup is enabled. Enabling starts a
 * cloud script request and raises the loading curtain. On reply, the JSON result is parsed into a
 * small struct, and its counts go with the locally saved coin total to FillModalValues, which
 * hides the curtain and picks the bonus and timer texts. A failed request only hides the curtain.
 */
using UnityEngine;
using TMPro;
using PlayFab.ClientModels;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class PointGoalStatusModalManager : MonoBehaviour
{
    [SerializeField]
    private GameObject loadingCurtain;

    [SerializeField] private TMP_Text pointsText;

    [SerializeField] private TMP_Text BonusReachText;

    [SerializeField] private TMP_Text BonusTimeText;

    [SerializeField] private TMP_Text earnedTodayText;

    [SerializeField] private TMP_Text dailyGoalText;

    /// <summary>
    /// Runs on every enable, so reopening the popup asks the server again.
    /// </summary>
    void OnEnable()
    {
        PointGoalStatusCloudScript();
    }

    public void CallSent()
    {
        loadingCurtain.SetActive(true);
    }

    /// <summary>
    /// Three states are tested in order: nothing earned yet, goal reached, then in progress. The
    /// zero check comes first, so with earnedToday 0 and dailyGoal 0 the player sees the
    /// get-started text, not the reached text.
    /// </summary>
    public void FillModalValues(int points, int earnedToday, int dailyGoal, int timerMinutesRemaining=0, int bonusAmount=0)
    {
        loadingCurtain.SetActive(false);

        pointsText.text = points.ToString();

        earnedTodayText.text = earnedToday.ToString();

        dailyGoalText.text = dailyGoal.ToString();

        if (earnedToday <= 0)//0 points earned
        {
            BonusReachText.text = "Earn a bonus for reaching your rewards goal!";

            BonusTimeText.text = "Play games to get started.";
        }
        else if(earnedToday >= dailyGoal)
        {
            BonusReachText.text = "You've reached your rewards goal!";

            // Values under 60 print as minutes, with 1 or less reading as 1 minute. Values of 60
            // or more print as whole hours rounded down, so 90 minutes reads as 1 hour.
            if (timerMinutesRemaining < 60)
            {
                if (timerMinutesRemaining > 1)
                {
                    BonusTimeText.text = "Your next rewards goal will be available in " + timerMinutesRemaining +
                                         " minutes.";
                }
                else
                {
                    BonusTimeText.text = "Your next rewards goal will be available in 1 minute.";
                }

            }
            else
            {
                int hoursRemaining = Mathf.FloorToInt(timerMinutesRemaining / 60f);
                if (hoursRemaining > 1)
                {
                    BonusTimeText.text = "Your next rewards goal will be available in " + hoursRemaining +
                                         " hours.";
                }
                else
                {
                    BonusTimeText.text = "Your next rewards goal will be available in " + hoursRemaining +
                                         " hour.";
                }
            }
        }
        else
        {
            BonusReachText.text = "Earn a bonus for reaching your rewards goal!";

            // Same rounding as above, but the text counts the time left to meet the goal.
            if (timerMinutesRemaining < 60)
            {
                if (timerMinutesRemaining > 1)
                {
                    BonusTimeText.text = "You have " + timerMinutesRemaining +
                                         " minutes left to meet your goal.";
                }
                else
                {
                    BonusTimeText.text = "You have 1 minute left to meet your goal.";
                }
            }
            else
            {
                int hoursRemaining = Mathf.FloorToInt(timerMinutesRemaining / 60f);
                if (hoursRemaining > 1)
                {
                    BonusTimeText.text = "You have " + hoursRemaining +
                                         " hours left to meet your goal.";
                }
                else
                {
                    BonusTimeText.text = "You have " + hoursRemaining + " hour left to meet your goal.";
                }
            }
        }
    }

    /// <summary>
    /// JsonUtility fills these by field name, so the names must match the keys in the server
    /// function's result; a key that is absent leaves its field at 0.
    /// </summary>
    private struct PointGoalStatusResult
    {
        public int playerEarnedPoints;
        public int pointGoalPointCap;
        public int timerMinutesRemaining;
        public int bonusAmount;
    }

    private void PointGoalStatusCloudScript()
    {
        PlayfabUtils.ExecuteCloudScript(
            new ExecuteCloudScriptRequest()
            {
                FunctionName = "getPointGoalStatus"
            },
            (PlayFab.ClientModels.ExecuteCloudScriptResult result) =>
            {
                PointGoalStatusResult response = JsonUtility.FromJson<PointGoalStatusResult>(result.FunctionResult.ToString());

                // The points shown come from the local SaveData value, not from the server reply.
                FillModalValues(SaveData.fentetiaCoins, response.playerEarnedPoints, response.pointGoalPointCap,
                    response.timerMinutesRemaining, response.bonusAmount);
            },
            error => loadingCurtain.SetActive(false),
            PlayfabUtils.PlayfabErrorResponseType
                .OpenModal
        ); 
        // Runs right after the request is issued, so the curtain is up until the reply, or the
        // error popup's closing, hides it.
        CallSent();
    }
}
