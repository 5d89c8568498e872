/*
 * Reports a finished 10x10 game to the PlayFab CloudScript function completedTenByTenGame and
 * applies the reply to the coin balance, the game-over text and the point-goal modal.
 * GameOverCloudScript reads the score from the saved state for UserProgress.Current.CurrentGameId,
 * marks the modal as sent, then sends the score. On success the result is parsed into
 * TenByTenCompletedStats, the UI is filled and an analytics event fires. On error a new game is
 * started if a RestartExitModals is in the scene.
 */
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class GameController1010PlayFabController : MonoBehaviour
{
    public void GameOverCloudScript()
    {
        if (GetComponent<GameController1010>() == null)
        {
            Debug.LogError("Playfab call failed. No 10x10 Game Controller found.");
            return;
        }
        // The score comes from the saved game state, not from the GameController1010 component
        // checked above.
        GameState current = UserProgress.Current.GetGameState<GameState>(UserProgress.Current.CurrentGameId);
        if (current == null)
        {
            Debug.LogError("Playfab call failed. No 10x10 Game Controller found.");
        }
        else
        {
            GameSelector gameSelector = FindObjectOfType<GameSelector>();
            // The selector and its text are captured before the request, so the asynchronous
            // callbacks reuse them; each use is null-checked because the scene may have no
            // GameSelector.
            var modalText = gameSelector != null ? gameSelector.gameOverMessage : null;
            var score = current.Score;
            if (gameSelector != null)
            {
                gameSelector.pointGoalModal.CallSent();
            }
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
            {
                FunctionName = "completedTenByTenGame",
                FunctionParameter = new { score = score }
            };
            PlayfabUtils.ExecuteCloudScript(request, result =>
            {
                TenByTenCompletedStats jsonResponse = JsonUtility.FromJson<TenByTenCompletedStats>(result.FunctionResult.ToString());
                // A currentVC of zero is treated as absent, so the local coin balance keeps its
                // previous value instead of dropping to zero.
                if (jsonResponse.currentVC != 0)
                {
                    SaveData.fentetiaCoins = jsonResponse.currentVC;
                }
                if(modalText != null)
                {
                    modalText.text = $"You gained <b>{jsonResponse.moneyAwarded}</b> based on your score!\nYour total is now at <b>{jsonResponse.currentVC}</b>.";
                }
                if (gameSelector != null)
                {
                    gameSelector.pointGoalModal.FillModalValues(jsonResponse.moneyAwarded, score, jsonResponse.highScore, jsonResponse.playerEarnedPoints, jsonResponse.pointGoalPointCap, false, jsonResponse.timerMinutesRemaining, jsonResponse.bonusAmount);
                }
                AnalyticsUtils.FirePastimeCompletedEvent("10x10", jsonResponse.moneyAwarded, score, 0, false, jsonResponse.playerEarnedPoints);
            }, error =>
            {
                RestartExitModals restartExit = FindObjectOfType<RestartExitModals>();
                if(restartExit)
                {
                    restartExit.NewGame();
                }
            }, PlayfabUtils.PlayfabErrorResponseType.OpenModal);
        }
    }

    /// <summary>
    /// Field names must match the keys in the CloudScript JSON, since JsonUtility maps by name and
    /// leaves missing keys at zero.
    /// </summary>
    private struct TenByTenCompletedStats
    {
        public int highScore;
        public int moneyAwarded;
        public int currentVC;
        public int playerEarnedPoints;
        public int pointGoalPointCap;
        public int timerMinutesRemaining;
        public int bonusAmount;
    }
}
