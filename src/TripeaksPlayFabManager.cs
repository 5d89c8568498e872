/*
 * Reports each finished TriPeaks game to a PlayFab cloud script, calling the win or the loss
 * function, and shows the reply in a point-goal modal. It hooks the sibling game component's win
 * and loss events only while enabled, so disabling it stops reporting. On success, the reply fills
 * the modal, may update the saved coin balance and fires an analytics event; on error, a new game
 * starts.
 */
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class TripeaksPlayFabManager : MonoBehaviour
{
    
    /// <summary>
    /// Found on enable from the same object; if it is missing, no events are hooked.
    /// </summary>
    SolitaireComponent solitaireComponent;
    public PointGoalGameResultModalManager pointGoalModal;


    /// <summary>
    /// The reply shape for JsonUtility: fields must match the returned JSON keys, and absent keys
    /// read as 0.
    /// </summary>
    private struct TripeaksCompletedStats
    {        
        public int timesWon;
        public int highScore;
        public int moneyAwarded;
        public int currentVC;
        public int playerEarnedPoints;
        public int pointGoalPointCap;
        public int timerMinutesRemaining;
        public int bonusAmount;
    }

    private void OnEnable()
    {

        solitaireComponent= this.GetComponent<SolitaireComponent>();
        if (solitaireComponent!=null)
        {
            solitaireComponent.OnGameWin+=WonGame;
            solitaireComponent.OnGameLoss+=LoseGame;
        }
    }

    private void OnDisable()
    {
        if (solitaireComponent!=null)
        {
            solitaireComponent.OnGameWin-=WonGame;
            solitaireComponent.OnGameLoss-=LoseGame;
        }
    }

    private void WonGame()
    {
        try
        {
            GameCloudScript(true);
        }
        catch
        {
            // Exceptions thrown while issuing the request are swallowed, for losses as well.
            return;
        }
    }
    private void LoseGame()
    {
        try
        {
            GameCloudScript(false);
        }
        catch
        {
            return;
        }
    }

    private void GameCloudScript(bool win)
    {
        
        PlayfabUtils.ExecuteCloudScript(new ExecuteCloudScriptRequest()
        {
            FunctionName = win ? "wonTripeaksGame" : "loseTripeaksGame",
            FunctionParameter = new
            {
                score = solitaireComponent.game.score
            }
        }, result =>
        {
            TripeaksCompletedStats tripeaksCompletedStats =
                UnityEngine.JsonUtility.FromJson<TripeaksCompletedStats>(result.FunctionResult.ToString());
            
            // A zero balance is taken as no value in the reply and leaves the saved coins alone.
            if (tripeaksCompletedStats.currentVC != 0) SaveData.fentetiaCoins = tripeaksCompletedStats.currentVC;

            pointGoalModal.FillModalValues(tripeaksCompletedStats.moneyAwarded, solitaireComponent.game.score, tripeaksCompletedStats.highScore ,tripeaksCompletedStats.playerEarnedPoints,tripeaksCompletedStats.pointGoalPointCap, win,tripeaksCompletedStats.timerMinutesRemaining,tripeaksCompletedStats.bonusAmount);
           
            // Score and elapsed time are read when the reply arrives, not when the request was
            // sent.
            AnalyticsUtils.FirePastimeCompletedEvent("Tripeaks", tripeaksCompletedStats.moneyAwarded,
                solitaireComponent.game.score, (int)solitaireComponent.gameTimeSpan.TotalSeconds, win, tripeaksCompletedStats.playerEarnedPoints
            );
            
        }, error =>
        {
            solitaireComponent.NewGame();
        }, PlayfabUtils.PlayfabErrorResponseType.OpenModal);
        pointGoalModal.CallSent();
    }
}
