using UnityEngine;

/// <summary>
/// The jigsaw's puzzle list: which puzzle is played, and in how many modes each can be played.
/// </summary>
public class ChoosePuzzleFromList : MonoBehaviour
{
    public PuzzleGameController puzzleGameController;
    public int numPuzzles;
    public int numPuzzleModes;

    public void SwitchPuzzle(int puzzle)
    {
        puzzleGameController.currentPuzzle = puzzle;
        puzzleGameController.RestartPuzzle();
    }

    public void onPuzzleModeChange(int puzzleMode)
    {
        puzzleGameController.currentPuzzleMode = puzzleMode;
        puzzleGameController.RestartPuzzle();
    }
}
