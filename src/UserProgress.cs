using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's progress in the pastime games: one GameState per game id, the game being played,
/// and how far each item's purchase has come. Kept in PlayerPrefs.
/// </summary>
[Serializable]
public class UserProgress
{
    const string PrefsKey = "userProgress";
    const string GameStatePrefsKey = "userProgress_gameState_";

    static UserProgress current;

    public static UserProgress Current
    {
        get
        {
            if (current == null)
            {
                current = PlayerPrefs.HasKey(PrefsKey) ? JsonUtility.FromJson<UserProgress>(PlayerPrefs.GetString(PrefsKey)) : new UserProgress();
            }
            return current;
        }
    }

    /// <summary>
    /// Drops the progress held in memory, as a logout deletes the prefs it was read from.
    /// </summary>
    public static void Clear()
    {
        current = null;
    }

    public event Action ProgressUpdate;

    [SerializeField]
    private string currentGameId = "";
    [SerializeField]
    private List<string> purchaseItems = new List<string>();
    [SerializeField]
    private List<int> purchaseProgress = new List<int>();

    private Dictionary<string, GameState> gameStates = new Dictionary<string, GameState>();

    /// <summary>
    /// Changing the game raises ProgressUpdate, so displays fetch the new game's state.
    /// </summary>
    public string CurrentGameId
    {
        get
        {
            return currentGameId;
        }
        set
        {
            currentGameId = value;
            ProgressUpdate?.Invoke();
        }
    }

    /// <summary>
    /// The live stored state, loaded from PlayerPrefs on first use; null when the game has none.
    /// </summary>
    public T GetGameState<T>(string id) where T : GameState
    {
        GameState state;
        if (!gameStates.TryGetValue(id, out state) && PlayerPrefs.HasKey(GameStatePrefsKey + id))
        {
            state = JsonUtility.FromJson<T>(PlayerPrefs.GetString(GameStatePrefsKey + id));
            gameStates[id] = state;
        }
        return state as T;
    }

    public void SetGameState(string id, GameState state)
    {
        gameStates[id] = state;
        ProgressUpdate?.Invoke();
    }

    public void SaveGameState(string id)
    {
        GameState state;
        if (gameStates.TryGetValue(id, out state))
        {
            PlayerPrefs.SetString(GameStatePrefsKey + id, JsonUtility.ToJson(state));
        }
    }

    public void Save()
    {
        PlayerPrefs.SetString(PrefsKey, JsonUtility.ToJson(this));
        PlayerPrefs.Save();
    }

    public int GetItemPurchaseProgress(string item)
    {
        int index = purchaseItems.IndexOf(item);
        return index < 0 ? 0 : purchaseProgress[index];
    }
}
