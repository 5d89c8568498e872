using UnityEngine;

/// <summary>
/// Runs one jigsaw: applies the saved puzzle_* settings, counts the placed pieces and dispatches
/// "puzzleGameWin" when the last one is placed.
/// </summary>
public class PuzzleGameController : MonoBehaviour
{
    public GameObject puzzleBackground;
    public int numPieces;

    public bool showPuzzleBackground = true;
    public bool SnapToBoard = true;
    public int currentPuzzleMode;
    public int currentPuzzle;

    private int piecesPlaced;

    private void Awake()
    {
        showPuzzleBackground = PlayerPrefs.GetInt("puzzle_showPuzzleBackground", 1) == 1;
        SnapToBoard = PlayerPrefs.GetInt("puzzle_snapToBoard", 1) == 1;
        currentPuzzleMode = PlayerPrefs.GetInt("puzzle_puzzleMode", 0);
        updatePuzzleBackground();
    }

    public void updatePuzzleBackground()
    {
        puzzleBackground.SetActive(showPuzzleBackground);
    }

    public void RestartPuzzle()
    {
        piecesPlaced = 0;
    }

    public void PiecePlaced()
    {
        piecesPlaced++;
        if (piecesPlaced == numPieces)
        {
            EventManager.instance.DispatchEvent("puzzleGameWin", new puzzleGameWinEvent { puzzle = currentPuzzle, mode = currentPuzzleMode });
        }
    }
}
