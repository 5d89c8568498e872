/*
 * Klondike table controller. It creates a KlondikeSolGame and, once the base component signals
 * start, wires game and table events to hint reset, move-count display, auto-complete and
 * undo/redo counting. It also wires a check that shows a lose popup when the solver finds no
 * moves.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using SolitaireEngine;

public class KlondikeSolitaireComponent : SolitaireComponent
{
    public void Awake () {
        // Handlers are attached only after the base start event, once game exists.
        base.OnSolitaireComponentStart += InitializeComponent;
    }

    /// <summary>
    /// file and gameInfo are not used.
    /// </summary>
    protected override SolGame InstantiateGameClass(string file, GameInfo gameInfo) {
        return new KlondikeSolGame();
    }

    public void InitializeComponent () {
        game.OnMoveAndBuild += ResetHintIndex;
        game.OnQueuedMovesCompleted += CheckIfNoMovesAvailable;

        game.OnTalonDeal += ResetHintIndex;
        game.OnTalonDeal += CheckIfNoMovesAvailable;

        // The new game's flag is cleared before its first no-moves check.
        OnNewGame += delegate { forfeitDetectedThisGame = false; UnpauseTimer(); };
        OnNewGame += CheckIfNoMovesAvailable;
        OnGameForfeit += delegate { PauseTimer(); };

        OnUpdateGameStats += DisplayMoveCount;
        OnCardSpriteAnimationCompleted += AutoCompleteMove;

        OnUndo += onUndo;
        OnRedo += onRedo;
    }

    void ResetHintIndex () {
        hintIndex = 0;
        setHintIndexAtZero = true;
    }

    /// <summary>
    /// Overload matching the move event's signature.
    /// </summary>
    void ResetHintIndex (SolStack from, int cardIndex, SolStack to) {
        ResetHintIndex();
    }

    void CheckIfNoMovesAvailable () {
        // Runs after queued moves finish, after talon deals, new games, undo and redo; it skips
        // games already won or lost.
        if (game.IsWon() == false && game.IsLoss() == false && game.solver.FindMoves().Count == 0) {
            // The popup, sound and timer pause happen once per game, while the forfeit button
            // follows the current state on every call.
            if (forfeitDetectedThisGame == false) {
                gameResultPopup.SetActive(false);
                loseGamePopup.SetActive(true);
                StartCoroutine(showEndGameCanvasGroup(loseGamePopup.GetComponent<CanvasGroup>()));
                SoundEffectsComponent.PlayEffect(SoundEffect.Loss);
                forfeitDetectedThisGame = true;
                PauseTimer();
            }
            forfeitButton.SetActive(true);
        }
        else {
            forfeitButton.SetActive(false);
        }
    }

    void DisplayMoveCount() {
        if (scoreText != null) {
        scoreText.text = "" + game.Moves;
        }
    }

    void AutoCompleteMove () {
        game.KlondikeAutoCompleteMove();
    }

    void onUndo () {
        // An undo is also counted as a move.
        undosUsed++;
        game.IncrementMoveCount();
        CheckIfNoMovesAvailable();
    }

    void onRedo () {
        game.IncrementMoveCount();
        CheckIfNoMovesAvailable();
    }
}
