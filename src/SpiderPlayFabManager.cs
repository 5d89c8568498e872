/*
 * Reports each finished Spider game to a PlayFab cloud script and shows the reply in a point-goal
 * modal. While enabled, it listens to the sibling Spider component's win and forfeit events, and
 * both send the same request. The win flag comes from the completed foundation count, not from
 * which event fired. On success, the reply fills the modal and may update the saved coin balance;
 * on error, a new game starts.
 */
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class SpiderPlayFabManager : MonoBehaviour
{
    /// <summary>
    /// Taken from the same object on enable; when it is null, no events are hooked.
    /// </summary>
    SpiderSolitaireComponent solitaireComponent;
    public PointGoalGameResultModalManager pointGoalModal;

    /// <summary>
    /// Mirrors the cloud script's JSON reply for JsonUtility. Keys must equal the field names, and
    /// missing keys stay 0.
    /// </summary>
    private struct SpiderCompletedStats
    {
        public int timesWon;
        public int timesForfeited;
        public int bestTimeInSeconds;
        public int moneyAwarded;
        public int currentVC;
        public int playerEarnedPoints;
        public int pointGoalPointCap;
        public int timerMinutesRemaining;
        public int bonusAmount;
    }


    private void OnEnable()
    {
        //we can subscribe to whatever events we need here (App Launch, App close, All solitaire games, etc)
        solitaireComponent= this.GetComponent<SpiderSolitaireComponent>();
        if (solitaireComponent!=null)
        {
            solitaireComponent.OnGameWin+=WonGame;
            solitaireComponent.OnGameForfeit+=ForfeitGame;
        }
    }
    
    private void OnDisable()
    {
        if (solitaireComponent!=null)
        {
            solitaireComponent.OnGameWin-=WonGame;
            solitaireComponent.OnGameForfeit-=ForfeitGame;
        }
    }
    
    private void WonGame()
    {
        // Exceptions thrown while issuing the request are swallowed.
        try
        {
            WinGameCloudScript();
        }
        catch
        {
            return;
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
            return;
        }
    }
    private void WinGameCloudScript()
    {
        
        SpiderGameCompleted();
    }

    private void ForfeitGameCloudScript()
    {
        
        SpiderGameCompleted();
    }
    
    private void SpiderGameCompleted()
    {
        
       var timeSpanInSeconds = (int) solitaireComponent.gameTimeSpan.TotalSeconds;
       var foundationsComplete = solitaireComponent.FoundationsCompleted();
       var selectedSuitCount = solitaireComponent.SelectedSuitIndexToSuitCount();
       // The game counts as won only with all 8 foundations done, so forfeiting with 5 done sends
       // false.
       var isGameWon = foundationsComplete ==8;
        
       //send to playfab
            
       PlayfabUtils.ExecuteCloudScript(new ExecuteCloudScriptRequest()
       {
           FunctionName = "completedSpiderGame",
           FunctionParameter = new
           {
               gameTimeInSeconds = timeSpanInSeconds,
               foundationsComplete = foundationsComplete,
               selectedSuitCount = selectedSuitCount,
               isGameWon = isGameWon
           }
       }, result =>
       {
           SpiderCompletedStats spiderCompletedStats =
               UnityEngine.JsonUtility.FromJson<SpiderCompletedStats>(result.FunctionResult.ToString());

           // A zero balance is treated as absent and leaves the stored coins unchanged.
           if (spiderCompletedStats.currentVC != 0) SaveData.fentetiaCoins = spiderCompletedStats.currentVC;
           
           pointGoalModal.FillModalValuesBestTimeMode(spiderCompletedStats.moneyAwarded, timeSpanInSeconds, spiderCompletedStats.bestTimeInSeconds,spiderCompletedStats.playerEarnedPoints,spiderCompletedStats.pointGoalPointCap, isGameWon,spiderCompletedStats.timerMinutesRemaining,spiderCompletedStats.bonusAmount);
           
       }, error =>
       {
           solitaireComponent.NewGame();
       }, PlayfabUtils.PlayfabErrorResponseType.OpenModal);
       // Runs as soon as the request is issued, without waiting for either callback.
       pointGoalModal.CallSent();
    }
}
