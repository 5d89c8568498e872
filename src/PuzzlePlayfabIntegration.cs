/*
 * Tracks which puzzle modes the player has completed and reports each puzzle win to a PlayFab
 * CloudScript function. Start fits the shared SaveData.puzzleCompletions table to the puzzle list
 * and subscribes completedCurrentPuzzle to "puzzleGameWin", and OnDestroy removes that listener. A
 * win sets the table's flag and sends the whole table as JSON, and the reply fills the results
 * modal.
 */
using System;
using UnityEngine;
using PlayFab.ClientModels;

public class PuzzlePlayfabIntegration : MonoBehaviour
{
    public ChoosePuzzleFromList puzzleList;
    public PuzzlePointGoalGameResultsModalManager pointGoalModal;
    
    private void Start()
    {
        // A missing table is built at the list's current size, so the resize steps below then
        // change nothing.
        if(SaveData.puzzleCompletions == null) SaveData.puzzleCompletions = CreateNewPuzzleCompletionArray();
        // A table saved before puzzles or modes were added grows to the list's counts; its flags stay.
        TotalPuzzleCompletionsArray completions = SaveData.puzzleCompletions;
        int savedPuzzles = completions.puzzle.Length;
        // Example: 3 saved puzzles of 2 modes and a list of 5 puzzles and 3 modes give entries 3
        // and 4 new 3-flag arrays and entries 0 to 2 one extra false flag; a table is never
        // shrunk.
        if(savedPuzzles < puzzleList.numPuzzles) Array.Resize(ref completions.puzzle, puzzleList.numPuzzles);
        // Array.Resize leaves the added slots null, so each one is given a new entry here.
        for(int i = savedPuzzles; i < completions.puzzle.Length; i++) completions.puzzle[i] = new PuzzleModeCompletion { mode = new bool[puzzleList.numPuzzleModes] };
        foreach(PuzzleModeCompletion puzzle in completions.puzzle)
        {
            if(puzzle.mode.Length < puzzleList.numPuzzleModes) Array.Resize(ref puzzle.mode, puzzleList.numPuzzleModes);
        }

        EventManager.instance.AddEventListener("puzzleGameWin", completedCurrentPuzzle);
    }

    private TotalPuzzleCompletionsArray CreateNewPuzzleCompletionArray()
    {
        TotalPuzzleCompletionsArray puzzleCompletion = new TotalPuzzleCompletionsArray();
        puzzleCompletion.puzzle = new PuzzleModeCompletion[puzzleList.numPuzzles];
        for(int i = 0; i < puzzleCompletion.puzzle.Length; i++)
        {
            puzzleCompletion.puzzle[i] = new PuzzleModeCompletion();
            puzzleCompletion.puzzle[i].mode = new bool[puzzleList.numPuzzleModes];
        }

        return puzzleCompletion;
    }

    public void completedCurrentPuzzle(object e)
    {
        puzzleGameWinEvent puzzleCompleted = (puzzleGameWinEvent)e;

        bool firstCompletion = false;
        // The flag is set before the request is built, so the JSON sent already includes this
        // completion while isFirstCompletion still reports it as new.
        if(!SaveData.puzzleCompletions.puzzle[puzzleCompleted.puzzle].mode[puzzleCompleted.mode])
        {
            firstCompletion = true;
            SaveData.puzzleCompletions.puzzle[puzzleCompleted.puzzle].mode[puzzleCompleted.mode] = true;
        }
        
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
        {
            FunctionName = "completedPuzzle",
            FunctionParameter = new
            {
                isFirstCompletion = firstCompletion,
                puzzleCompletionStats = getPuzzleCompletionJSON(),
                puzzleModeId = puzzleCompleted.mode
            }
        };

        pointGoalModal.CallSent();
        PlayfabUtils.ExecuteCloudScript(request,
            (result) => {
            PlayfabUtils.DisplayCloudscriptErrorLogs(result.Logs);

            // The function's result is read as JSON text into PuzzleCompletedStats.
            PuzzleCompletedStats playerStat = JsonUtility.FromJson<PuzzleCompletedStats>(result.FunctionResult.ToString());

            //updating player VC
            if (playerStat.currentVC != 0) SaveData.fentetiaCoins = playerStat.currentVC;

            // Score and high score are passed as 0 and won as true; moneyAwarded becomes points,
            // and the point cap becomes the daily goal.
            pointGoalModal.FillPuzzleModalValues(playerStat.moneyAwarded, 0, 0, playerStat.playerEarnedPoints, playerStat.pointGoalPointCap, firstCompletion, playerStat.firstCompletionBonus, true, playerStat.timerMinutesRemaining, playerStat.bonusAmount);
        }, 
            (error) => { },
            PlayfabUtils.PlayfabErrorResponseType.OpenModal);
    }

    private string getPuzzleCompletionJSON()
    {
        return JsonUtility.ToJson(SaveData.puzzleCompletions);
    }

    public void OnDestroy()
    {
        EventManager.instance.RemoveEventListener("puzzleGameWin", completedCurrentPuzzle);
    }

}
[System.Serializable]
public class PuzzleModeCompletion
{
    public bool[] mode;
}

[System.Serializable]
public class TotalPuzzleCompletionsArray
{
    public PuzzleModeCompletion[] puzzle;
}
/// <summary>
/// Payload of the "puzzleGameWin" event; puzzle and mode index the completion table.
/// </summary>
public class puzzleGameWinEvent
{
    public int puzzle;
    public int mode;
}
