/*
 * Counts games played and won per game in PlayerPrefs. Keys are the game name without ".txt" plus
 * ".played" or ".won".
 */
using UnityEngine;

public class StatsComponent : MonoBehaviour {

	private string _gameId(string game){
		return game.Replace(".txt","");
	}

	public int GetGamesPlayed(string game){
		return PlayerPrefs.GetInt(_gameId(game)+".played", 0);
	}

	public int GetGamesWon(string game){
		return PlayerPrefs.GetInt(_gameId(game)+".won", 0);
	}

	public void IncrementGamesWon(string game){
		var wins = GetGamesWon(game);
		var played = GetGamesPlayed(game);
		// Keeps wins at or below games played. For example, with 3 played and 3 won, wins drops to
		// 2 and is stored as 3, so the extra win adds nothing.
		if (wins >= played) {
			wins = played - 1;
		}
		PlayerPrefs.SetInt(_gameId(game)+".won", wins + 1);
	}

	public void IncrementGamesPlayed(string game){
		var played = GetGamesPlayed(game);
		PlayerPrefs.SetInt(_gameId(game)+".played", played +1);
	}

	public void ResetGame(string game){
		PlayerPrefs.DeleteKey(_gameId(game)+".played");
		PlayerPrefs.DeleteKey(_gameId(game)+".won");
	}
}
