/*
 * Fills a post-game result popup and provides the buttons that leave it. A caller raises the
 * loading curtain with CallSent while the result is fetched, then passes the numbers to
 * FillModalValues. That method hides the curtain, writes the points, score and goal counts, and
 * picks one of three goal states, which decides the visible goal objects and how the countdown
 * reads. FillModalValuesBestTimeMode reuses that path for timed games and then overwrites the
 * score line with mm:ss times. DonePlaying and DonePlayingGarden hand a scene list to the loader
 * to leave the game.
 */
using System;
using UnityEngine;
using TMPro;

public class PointGoalGameResultModalManager : MonoBehaviour
{
    [SerializeField]
    private GameObject loadingCurtain;

    //UI Header Texts
    [SerializeField] protected TMP_Text headerText;

    [SerializeField] protected TMP_Text pointsText;

    [SerializeField] protected TMP_Text scoreHighScoreText;


    //UI Goal Texts
    [SerializeField] protected GameObject GoalNotReachedText;

    [SerializeField] protected GameObject GoalAlreadyReachedText;

    [SerializeField] protected GameObject GoalMetText1;

    [SerializeField] protected GameObject GoalMetText2;

    [SerializeField] protected GameObject RewardCurrencyImage;

    [SerializeField] protected TMP_Text GoalMetText2Text;


    //UI Timer Text
    [SerializeField] protected TMP_Text RewardsTimerText;

    //UI Goal units text
    [SerializeField] protected TMP_Text earnedTodayText;

    [SerializeField] protected TMP_Text dailyGoalText;

    protected string headerTextLoseText = "game over. play again?";
    protected string headerTextWonText = "congratulations, you won!";

    /// <summary>
    /// Pairs with FillModalValues, which hides the curtain again once the result is shown.
    /// </summary>
    public void CallSent()
    {
        loadingCurtain.SetActive(true);
    }

    /// <summary>
    /// The goal state is tested in order. A positive bonusAmount wins even if earnedToday is below
    /// dailyGoal; next comes earnedToday &gt;= dailyGoal; anything else is not reached. For
    /// example, earnedToday 50 with dailyGoal 50 and bonus 0 gives the already-reached state, while
    /// the same counts with bonus 10 give goal met.
    /// </summary>
    public void FillModalValues(int points, int score, int highScore, int earnedToday, int dailyGoal, bool won = false,
        int timerMinutesRemaining=0, int bonusAmount=0)
    {
        headerText.text = won ? headerTextWonText : headerTextLoseText;

        loadingCurtain.SetActive(false);

        pointsText.text = points.ToString();

        // A negative highScore is shown as "--", so score 120 with high score -1 reads "Score: 120
        // |  High Score: --".
        scoreHighScoreText.text = string.Format("Score: {0}  |  High Score: {1}", score,
            highScore >= 0 ? highScore.ToString() : "--");

        earnedTodayText.text = earnedToday.ToString();

        dailyGoalText.text = dailyGoal.ToString();

        if (bonusAmount > 0) //"GOAL MET!"
        {
            // The analytics event fires only in this branch, so once for each call that carries a
            // bonus.
            AnalyticsUtils.FirePointGoalHitEvent(dailyGoal);
            GoalNotReachedText.SetActive(false);

            GoalAlreadyReachedText.SetActive(false);

            GoalMetText1.SetActive(true);

            GoalMetText2.SetActive(true);

            RewardCurrencyImage.SetActive(true);

            GoalMetText2Text.text = bonusAmount + " for reaching your goal!";
           
            // Under an hour the count is in minutes, and any value of 1 or less, including 0 or a
            // negative, reads as 1 minute.
            if (timerMinutesRemaining < 60)
            {
                if (timerMinutesRemaining > 1)
                {
                    RewardsTimerText.text = "Your next rewards goal will be available in "+ timerMinutesRemaining + " minutes.";
                }
                else
                {
                    RewardsTimerText.text = "Your next rewards goal will be available in 1 minute.";
                }

            }
            else
            {
                // Hours are rounded down, so 119 minutes gives 1 hour and 150 minutes gives 2
                // hours.
                int hoursRemaining = Mathf.FloorToInt(timerMinutesRemaining / 60f);
                if (hoursRemaining > 1)
                {
                    RewardsTimerText.text = "Your next rewards goal will be available in " + hoursRemaining +
                                        " hours.";
                }
                else
                {
                    RewardsTimerText.text = "Your next rewards goal will be available in " + hoursRemaining +
                                            " hour.";
                }
            }   
            return;
        }
        else if (earnedToday >= dailyGoal) //"ALREADY REACHED!"
        {
            // Only the already-reached text is shown and the reward image is hidden; the timer
            // counts toward the next goal, with the same minute and hour rounding as above.
            GoalNotReachedText.SetActive(false);

            GoalAlreadyReachedText.SetActive(true);

            GoalMetText1.SetActive(false);

            GoalMetText2.SetActive(false);

            RewardCurrencyImage.SetActive(false);

            if (timerMinutesRemaining < 60)
            {
                if (timerMinutesRemaining > 1)
                {
                    RewardsTimerText.text = "Your next rewards goal will be available in " + timerMinutesRemaining +
                                        " minutes.";
                }
                else
                {
                    RewardsTimerText.text = "Your next rewards goal will be available in 1 minute.";
                }
            }
            else
            {
                int hoursRemaining = Mathf.FloorToInt(timerMinutesRemaining / 60f);
                if (hoursRemaining > 1)
                {
                    RewardsTimerText.text = "Your next rewards goal will be available in " + hoursRemaining +
                                        " hours.";
                }
                else
                {
                    RewardsTimerText.text = "Your next rewards goal will be available in " + hoursRemaining +
                                            " hour.";
                }
            }
        }
        else //"NOT REACHED"
        {
            // Here the timer counts the time left to reach this goal rather than the wait for the
            // next one. It uses the same rounding: 45 gives 45 minutes, 0 gives 1 minute, 130
            // gives 2 hours.
            GoalNotReachedText.SetActive(true);

            GoalAlreadyReachedText.SetActive(false);

            GoalMetText1.SetActive(false);

            GoalMetText2.SetActive(false);

            RewardCurrencyImage.SetActive(false);
        
            if (timerMinutesRemaining < 60)
            {
                if (timerMinutesRemaining > 1)
                {
                    RewardsTimerText.text = "You have " + timerMinutesRemaining +
                                        " minutes left to meet your goal.";
                }
                else
                {
                    RewardsTimerText.text = "You have 1 minute left to meet your goal.";
                }
            }
            else
            {
                int hoursRemaining = Mathf.FloorToInt(timerMinutesRemaining / 60f);
                if (hoursRemaining > 1)
                {
                    RewardsTimerText.text = "You have " + hoursRemaining +
                                        " hours left to meet your goal.";
                }
                else
                {
                    RewardsTimerText.text = "You have " + hoursRemaining + " hour left to meet your goal.";
                }
            }
        }
    }

    /// <summary>
    /// Passes the times in as score and high score so the shared path does all the other work, then
    /// replaces the score line that path wrote.
    /// </summary>
    public void FillModalValuesBestTimeMode(int points, int timeInSeconds, int bestTimeInSeconds, int earnedToday, int dailyGoal, bool won = false,
        int timerMinutesRemaining=0, int bonusAmount=0)
    {
        FillModalValues(points, timeInSeconds, bestTimeInSeconds, earnedToday, dailyGoal, won, timerMinutesRemaining,
            bonusAmount);

        TimeSpan timeSpan = TimeSpan.FromSeconds(timeInSeconds);
        // TimeSpan.Minutes holds only the minutes past whole hours, so 3725 seconds shows as
        // 02:05. D2 pads to two digits, so 65 seconds is 01:05.
        string timeSpanText = string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);

        TimeSpan bestTimeSpan = TimeSpan.FromSeconds(bestTimeInSeconds);
        string bestTimeSpanText = string.Format("{0:D2}:{1:D2}", bestTimeSpan.Minutes, bestTimeSpan.Seconds);

        // Only a won game shows the best time, and a negative best time is shown as "--".
        if (won)
        {
            scoreHighScoreText.text = "Time: " + timeSpanText + "  |  Best Time: " +
                                      (bestTimeInSeconds >= 0 ? bestTimeSpanText : "--");
        }
        else
        {
            scoreHighScoreText.text = "Time: " + timeSpanText;
        }
    }

    public void DonePlaying()
    {
        // The loader takes a preset and the scenes to open next; the two Done methods differ only
        // in the scene name.
        LoaderSettings settings = new LoaderSettings
        {
            loaderPreset = LoaderPreset.COTTAGE,
            nextScenes = new string[] { "HomeInterior_Art" }
        };

        LoaderManager.instance.Load(settings);
    }

    public void DonePlayingGarden()
    {
        LoaderSettings settings = new LoaderSettings
        {
            loaderPreset = LoaderPreset.COTTAGE,
            nextScenes = new string[] { "SummerGarden" }
        };

        LoaderManager.instance.Load(settings);
    }
}
