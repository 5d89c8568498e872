/*
 * Syncs word-game progress with PlayFab. On each "onWordGamePuzzleComplete" event, it takes a
 * snapshot of the game manager's next daily puzzle time and completed level keys, caches it in
 * SaveData, serializes it to JSON and sends it with the puzzle's stats to the
 * "completedWordGamePuzzle" cloud script. A successful reply updates the coin balance and fills
 * the results modal; a failure hides the modal and shows the main screen. At Start, a cached
 * snapshot is loaded back into the game manager.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using System;
using BizzyBeeGames.WordGame;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;

public class WordGamePlayFabManager : MonoBehaviour
{
    public GameManager gameManager;
    public WordGamePointGoalGameResultsModalManager pointGoalModal;

    void Start()
    {
        // This listener is paired with the removal in OnDestroy, and both must name the same
        // CompletedPuzzle method.
        EventManager.instance.AddEventListener("onWordGamePuzzleComplete", CompletedPuzzle);
        if (SaveData.wordGameRemoteSaveData != null) LoadPlayfabData(SaveData.wordGameRemoteSaveData);
    }

	private void OnDestroy()
	{
        EventManager.instance.RemoveEventListener("onWordGamePuzzleComplete", CompletedPuzzle);
    }

	/// <summary>
	/// Builds a fresh snapshot. Only the keys of CompletedLevels are copied, so the bool values in
	/// that dictionary are not stored.
	/// </summary>
	public WordGamePlayfabData SavePlayfabData()
    {
        WordGamePlayfabData packStatus = new WordGamePlayfabData();

        packStatus.nextDailyPuzzleAt = gameManager.NextDailyPuzzleAt;

        packStatus.completedLevels = new List<string>();
        foreach (var completedLevel in gameManager.CompletedLevels) {
            packStatus.completedLevels.Add(completedLevel.Key);
        }

        return packStatus;
    }

    public static string ConvertSavedPlayfabDataToJSONString(WordGamePlayfabData data)
    {
        Dictionary<string, object> packData = new Dictionary<string, object>();

        // Only the date is kept, as yyyyMMdd in the invariant culture, so any time of day is
        // dropped on save and reads back as midnight.
        packData.Add("NextDailyPuzzleAt", data.nextDailyPuzzleAt.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
        packData.Add("completedLevels", data.completedLevels);
        
        return Utilities.ConvertToJsonString(packData);
    }
    
    public static WordGamePlayfabData ConvertJSONStringtoPlayfabData(string jsonString)
    {
        JSONNode values = JSON.Parse(jsonString);

        WordGamePlayfabData data = new WordGamePlayfabData();

        // A missing or empty NextDailyPuzzleAt falls back to the current local time. A non-empty
        // value must match yyyyMMdd exactly, or ParseExact throws.
        string dailyPuzzleTime = values["NextDailyPuzzleAt"].Value;
        if (string.IsNullOrEmpty(dailyPuzzleTime))
        {
            data.nextDailyPuzzleAt = DateTime.Now;
        }
        else
        {
            data.nextDailyPuzzleAt = DateTime.ParseExact(dailyPuzzleTime, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
        }

        JSONArray completedLevels = values["completedLevels"].AsArray;
        data.completedLevels = new List<string>();
        for (int i = 0; i < completedLevels.Count; i++)
        {
            data.completedLevels.Add(completedLevels[i].Value);
        }

        return data;
    }

    public void LoadPlayfabData(WordGamePlayfabData data)
    {
        gameManager.NextDailyPuzzleAt = data.nextDailyPuzzleAt;

        // Replaces rather than merges: existing completed levels are cleared first, then each
        // loaded key is marked true. A duplicate key just writes true again.
        gameManager.CompletedLevels.Clear();
        foreach (var completedLevel in data.completedLevels) {
            gameManager.CompletedLevels[completedLevel] = true;
        }
    }

    private void CompletedPuzzle(object data)
    {
        WordGamePuzzleCompleteEventData puzzleData = (WordGamePuzzleCompleteEventData)data;
        var remoteData = SavePlayfabData();
        SaveData.wordGameRemoteSaveData = remoteData;
        string dataJsonString = ConvertSavedPlayfabDataToJSONString(remoteData);

        // The checks run in order and the last match wins, so a category containing both "Easy"
        // and "Hard" maps to 2. A category containing none of the three words stays 0.
        int difficulty = 0;
        if (gameManager.ActiveCategory.Contains("Easy")) { difficulty = 0; }
        if (gameManager.ActiveCategory.Contains("Medium")) { difficulty = 1; }
        if (gameManager.ActiveCategory.Contains("Hard")) { difficulty = 2; }

        PlayfabUtils.ExecuteCloudScript(
            new ExecuteCloudScriptRequest{
                FunctionName = "completedWordGamePuzzle",
                FunctionParameter = new
                {
                    //Difficulty of the active category as a number: easy = 0, medium = 1, hard = 2
                    difficulty = difficulty,
                    //whether the puzzle is a daily one or not
                    isDaily = puzzleData.isDailyPuzzle,
                    //whether its the first time completion for the level
                    firstCompletion = puzzleData.firstCompletion,

                    //how many hints were available and how many the player used
                    maxHints = puzzleData.maxHints,
                    hintsUsed = puzzleData.hintsUsed,

                    //send updated save data
                    playerData = dataJsonString
                }
            },
            result =>
            {
                PlayfabUtils.DisplayCloudscriptErrorLogs(result.Logs);

                WordGameCompletedStats completedStats = JsonUtility.FromJson<WordGameCompletedStats>(result.FunctionResult.ToString());

                // A currentVC of 0 counts as no update, so the cached coin balance is kept.
                if (completedStats.currentVC != 0)
                {
                    SaveData.fentetiaCoins = completedStats.currentVC;
                }

                // The points argument is moneyAwarded. Score and high score are passed as 0, and
                // won is always true here.
                pointGoalModal.FillWordGameModalValues(
                    completedStats.moneyAwarded,
                    0,
                    0,
                    completedStats.playerEarnedPoints,
                    completedStats.pointGoalPointCap,
                    puzzleData.firstCompletion,
                    completedStats.firstCompletionBonus, true,
                    completedStats.timerMinutesRemaining,
                    completedStats.bonusAmount,
                    puzzleData,
                    completedStats.hintBonus);
            },
            (error) => {
                pointGoalModal.gameObject.SetActive(false);
                UIScreenController.Instance.ShowDefault("main");
            }, PlayfabUtils.PlayfabErrorResponseType.OpenModal);

        // Runs as soon as ExecuteCloudScript returns, not inside either callback.
        pointGoalModal.CallSent();
    }
}

public class WordGamePlayfabData
{
    public DateTime nextDailyPuzzleAt;
    public List<string> completedLevels;
}

/// <summary>
/// Payload cast from the object passed with the completion event. puzzleIndex, maxHints and
/// hintsUsed stay -1 unless they are set.
/// </summary>
public class WordGamePuzzleCompleteEventData
{
    public bool isDailyPuzzle;
    public int puzzleIndex = -1;
    public bool firstCompletion;
    public bool lastPuzzleInCategory;
    public string category;
    public string boardId;

    public int maxHints = -1;
    public int hintsUsed = -1;
}
