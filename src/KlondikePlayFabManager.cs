/*
 * Reports the end of a Klondike solitaire game to a PlayFab cloud script and shows the server's
 * result. OnEnable looks up the SolitaireComponent on the same GameObject and subscribes to its
 * win and forfeit events. Each handler builds a request with the elapsed whole seconds and move
 * count; the forfeit request also carries the number of cards on the foundations. The request goes
 * through PlayfabUtils. On success the JSON function result is parsed into KlondikeCompletedStats,
 * the coin balance may be updated, the result modal is filled and an analytics event fired. On
 * error a new game is started.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class KlondikePlayFabManager : MonoBehaviour
{
    /// <summary>
    /// Assigned on every enable; if the GameObject has no SolitaireComponent it stays null and no
    /// events are subscribed.
    /// </summary>
    private SolitaireComponent solitaireComponent;
    public PointGoalGameResultModalManager pointGoalModal;
    
    #region UnityLifecycle
    
    private void OnEnable()
    {
        solitaireComponent = GetComponent<SolitaireComponent>();
        if (solitaireComponent != null)
        {
            // Pairing these subscriptions with the removals in OnDisable keeps a handler from
            // being attached twice when the object is disabled and enabled again.
            solitaireComponent.OnGameWin += WonGame;
            solitaireComponent.OnGameForfeit += ForfeitGame;
        }
    }

    private void OnDisable()
    {
        if (solitaireComponent != null)
        {
            solitaireComponent.OnGameWin -= WonGame;
            solitaireComponent.OnGameForfeit -= ForfeitGame;
        }
    }
    
    #endregion

    
    #region Playfab
    
    private void WonGame()
    {
        try
        {
            // Any exception thrown while building or issuing the request is caught and dropped, so
            // the win event handler does not throw back into the component that raised it.
            WinGameCloudScript();
        }
        catch
        {
        }
    }
    
    private void ForfeitGame()
    {
        try
        {
            ForfeitGameCloudScript();
        }
        catch
        {
        }
    }

    private void WinGameCloudScript()
    {
        // The cast truncates, e.g. 95.8 seconds is sent as 95.
        var timeInSeconds = (int)solitaireComponent.gameTimeSpan.TotalSeconds;
        var moveCount = solitaireComponent.game.Moves;
        var request = new ExecuteCloudScriptRequest
        {
            FunctionName = "wonKlondikeGame",
            FunctionParameter = new
            {
                timeInSeconds = timeInSeconds,
                moveCount = moveCount
            }
        };
        
        PlayfabUtils.ExecuteCloudScript(request,
            (result) =>
            {
                // FunctionResult is turned into a string and parsed with JsonUtility, so the field
                // names of KlondikeCompletedStats must match the keys the cloud script returns.
                var transformedResults = JsonUtility.FromJson<KlondikeCompletedStats>(result.FunctionResult.ToString());
                // A currentVC of 0 is skipped, so the stored coin balance is only overwritten by a
                // nonzero value from the server.
                if (transformedResults.currentVC != 0)
                {
                    SaveData.fentetiaCoins = transformedResults.currentVC;
                }

                // The true argument marks a win; the modal gets the locally counted moves, while
                // the best move count and the point values come from the server.
                pointGoalModal.FillModalValues(transformedResults.moneyAwarded,
                    moveCount, transformedResults.bestMoveCount, transformedResults.playerEarnedPoints,
                    transformedResults.pointGoalPointCap, true, transformedResults.timerMinutesRemaining, transformedResults.bonusAmount);

                 AnalyticsUtils.FirePastimeCompletedEvent("Klondike", transformedResults.moneyAwarded,
                     moveCount, timeInSeconds, true, transformedResults.playerEarnedPoints);
            },
            error =>
            {
                // On a failed call no results are shown; the board is reset to a new game instead.
                solitaireComponent.NewGame();
            },
            PlayfabUtils.PlayfabErrorResponseType.OpenModal);
        
        // Runs as soon as ExecuteCloudScript returns, without waiting for either callback.
        pointGoalModal.CallSent();
    }

    private void ForfeitGameCloudScript()
    {
        var timeInSeconds = (int)solitaireComponent.gameTimeSpan.TotalSeconds;
        var moveCount = solitaireComponent.game.Moves;
        // The foundation counts are summed as the forfeit's progress measure, e.g. foundations
        // holding 5, 3, 0 and 2 cards give 10.
        List<SolitaireEngine.Foundation> allFoundations = solitaireComponent.game.FindStacks<SolitaireEngine.Foundation>();
        int cardsInFoundations = 0;
        foreach (SolitaireEngine.Foundation foundation in allFoundations)
        {
            cardsInFoundations += foundation.Count;
        }
        var request = new ExecuteCloudScriptRequest
        {
            FunctionName = "forfeitKlondikeGame",
            FunctionParameter = new
            {
                timeInSeconds = timeInSeconds,
                moveCount = moveCount,
                cardsInFoundations = cardsInFoundations
            }
        };
        
        PlayfabUtils.ExecuteCloudScript(request,
            (result) =>
            {
                var transformedResults = JsonUtility.FromJson<KlondikeCompletedStats>(result.FunctionResult.ToString());
                if (transformedResults.currentVC != 0)
                {
                    SaveData.fentetiaCoins = transformedResults.currentVC;
                }
                pointGoalModal.FillModalValues(transformedResults.moneyAwarded, 
                    moveCount, transformedResults.bestMoveCount, transformedResults.playerEarnedPoints,
                    transformedResults.pointGoalPointCap, false, transformedResults.timerMinutesRemaining, transformedResults.bonusAmount);

                // The forfeit event passes cardsInFoundations in the argument position where the
                // win path passes moveCount.
                AnalyticsUtils.FirePastimeCompletedEvent("Klondike", transformedResults.moneyAwarded,
                        cardsInFoundations, timeInSeconds, false, transformedResults.playerEarnedPoints);
            },
            error =>
            {
                solitaireComponent.NewGame();
            },
            PlayfabUtils.PlayfabErrorResponseType.OpenModal);
        
        pointGoalModal.CallSent();
    }
    
    #endregion

    // data received from playfab cloudscript
    private struct KlondikeCompletedStats
    {
        public int timesWon;
        public int timesForfeited;
        public int bestTimeInSeconds;
        public int bestMoveCount;
        public int moneyAwarded;
        /// <summary>
        /// Player's virtual currency total as returned by the cloud script; a value of 0 is not
        /// written to SaveData.
        /// </summary>
        public int currentVC;
        public int playerEarnedPoints; // sum of points in cloudscript
        public int pointGoalPointCap; // max points value awardable by goal system
        public int timerMinutesRemaining;
        public int bonusAmount;
    }
}
