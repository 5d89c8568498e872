/*
 * Spider table component: in Awake it reads the player's saved suit choice and picks the matching
 * game file (1 gives the two-suit file, 2 the four-suit file, any other value the one-suit file),
 * and it always creates a SpiderSolGame. At start it hooks undo, redo and new game to mark the
 * game's tap-to-move list stale, pauses the timer on forfeit, and resets the forfeit flag and
 * resumes the timer on a new game. The new-game button offers a restart or a forfeit depending on
 * completed foundations.
 */
using System.Collections.Generic;
using SolitaireEngine;
using UnityEngine;

public class SpiderSolitaireComponent : SolitaireComponent
{
    #region Selected Suit Index

    /// <summary>
    /// Static, so every instance shares it; SelectedSuitIndexToSuitCount maps it with the same
    /// cases as Awake.
    /// </summary>
    public static int SelectedSpiderSuitIndex = 0;
    public const string PREFERRED_SPIDER_SUIT_KEY = "PreferredSpiderSuit";

    #endregion

    public string Spider1SuitGameFile;
    public string Spider2SuitGameFile;
    public string Spider4SuitGameFile;

    private void Awake()
    {
        SelectedSpiderSuitIndex = PlayerPrefs.GetInt(PREFERRED_SPIDER_SUIT_KEY, 0);

        switch (SelectedSpiderSuitIndex)
        {
            case 1:
                gameFile = Spider2SuitGameFile;
                break;
            case 2:
                gameFile = Spider4SuitGameFile;
                break;
            default:
                gameFile = Spider1SuitGameFile;
                break;
        }

        // InitializeComponent casts game to SpiderSolGame, so it waits for the start event instead
        // of running in Awake.
        OnSolitaireComponentStart += InitializeComponent;
    }

    protected override SolGame InstantiateGameClass(string file, GameInfo gameInfo)
    {
        return new SpiderSolGame();
    }

    private void InitializeComponent()
    {
        OnUndo += ((SpiderSolGame)game).RefreshSpiderTapToMoveList;
        OnRedo += ((SpiderSolGame)game).RefreshSpiderTapToMoveList;

        OnNewGame += ((SpiderSolGame)game).RefreshSpiderTapToMoveList;

        OnGameForfeit += () => PauseTimer();
        OnNewGame += () =>
        {
            forfeitDetectedThisGame = false;
            UnpauseTimer();
        };
    }

    public void SpiderOpenNewGameOrForfeitModal()
    {
        if (loseGamePopup || gameResultPopup)
        {
            gameResultPopup.SetActive(false);
            loseGamePopup.SetActive(false);
        }

        restartModal.hideModal();
        forfeitModal.hideModal();
        // With no foundation complete the player is offered a plain restart through NewGame(0);
        // otherwise the choice is to forfeit. Both cancel callbacks do nothing.
        if (FoundationsCompleted() == 0)
        {
            restartModal.SetupModal(() => NewGame(0), () => { return; });
            restartModal.showModal();
        }
        else
        {
            forfeitModal.SetupModal(() => ForfeitGame(), () => { return; });
            forfeitModal.showModal();
        }
    }

    public int FoundationsCompleted()
    {
        List<Foundation> foundations = game.FindStacks<Foundation>();
        int completed = 0;
        foreach(var foundation in foundations)
        {
            // A foundation counts as complete only with exactly 13 open cards.
            if (foundation.CountOpenCards == 13)
                completed++;
        }
        return completed;
    }

    public int SelectedSuitIndexToSuitCount()
    {
        switch (SelectedSpiderSuitIndex)
        {
            case 1: return 2;
            case 2: return 4;
            default: return 1;
        }
    }
}
