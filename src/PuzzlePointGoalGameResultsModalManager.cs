/*
 * Shows puzzle results in the shared point-goal modal, then rewrites the header; on a first
 * completion it reuses the score row for the bonus, shows the star and moves the currency group
 * lower.
 */
using UnityEngine;

public class PuzzlePointGoalGameResultsModalManager : PointGoalGameResultModalManager
{
    public GameObject star;
    public RectTransform currencyEarnedGroup;
    public void FillPuzzleModalValues(int points, int score, int highScore, int earnedToday, int dailyGoal, bool firstCompletion, int firstCompletionBonus, bool won = false, int timerMinutesRemaining = 0, int bonusAmount = 0)
    {
        FillModalValues(points, score, highScore, earnedToday, dailyGoal, won, timerMinutesRemaining, bonusAmount);

        headerText.text = "congratulations!";

        // Both branches set the text, the star and the position, so a reused modal never keeps the
        // previous result's layout.
        if(firstCompletion)
        {
            scoreHighScoreText.text = "1st time completion bonus: " + firstCompletionBonus;

            star.SetActive(true);

            currencyEarnedGroup.anchoredPosition = new Vector2(currencyEarnedGroup.anchoredPosition.x, -209f);
        }
        else 
        {
            scoreHighScoreText.text = "";

            star.SetActive(false);
            currencyEarnedGroup.anchoredPosition = new Vector2(currencyEarnedGroup.anchoredPosition.x, -153f);
        }
    }
}
