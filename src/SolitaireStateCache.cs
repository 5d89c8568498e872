/*
 * Keeps one saved board text per game type in a static dictionary, which lasts across scene loads
 * and is shared by every instance. Saving and loading go through the state manager's text format.
 * Both do nothing when the manager has no game or the current game type is DEFAULT.
 */
using System.Collections.Generic;
using UnityEngine;

public class SolitaireStateCache : MonoBehaviour
{
    public static Dictionary<SolitaireGame, string> cache = new Dictionary<SolitaireGame, string>();
    public SolitaireStateManager stateManager;

    public void SaveGameStateToCache(){
        if (stateManager.solitairegame == null) {
            return;
        }
        if (SolitaireComponent.solitaireName == SolitaireGame.DEFAULT) {
            return;
        }

        string boardState = stateManager.SaveBoardStateToText();
        // Overwrites any earlier entry for the same game type.
        cache[SolitaireComponent.solitaireName] = boardState;
    }

    public void LoadGameStateFromCache(){
        if (stateManager.solitairegame == null) {
            return;
        }
        if (SolitaireComponent.solitaireName == SolitaireGame.DEFAULT) {
            return;
        }

        if(cache.ContainsKey(SolitaireComponent.solitaireName)) {
            // If nothing is cached for this game type, the board is left as it is.
            stateManager.LoadBoardStateFromText(cache[SolitaireComponent.solitaireName]);
        }
    }

    public void ClearGameStateFromCache(SolitaireGame gameType){
        if (cache.ContainsKey(gameType)) {
            cache.Remove(gameType);
        }
    }
}
