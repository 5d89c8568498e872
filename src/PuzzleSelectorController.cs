/*
 * Puzzle selection screen: each time it is enabled it marks stars from the saved completion table,
 * picking a puzzle switches to it and hides the screen, and Back loads a scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class PuzzleSelectorController : MonoBehaviour
{
    public ChoosePuzzleFromList puzzleSelectorScript;
    public puzzleSelectStars[] puzzleStars;

    private void OnEnable()
    {
        showUserStarProgress();
    }

    public void onPuzzleSelected(int id)
    {
        puzzleSelectorScript.SwitchPuzzle(id);

        hidePuzzleSelectorCanvas();
    }

    private void showUserStarProgress()
    {
        // With no table yet, the toggles keep whatever state they already have.
        if(SaveData.puzzleCompletions == null) return;
        
        // Puzzle i and mode j map to puzzleStars[i].stars[j], so the inspector arrays must be at
        // least as large as the saved table.
        for(int i = 0; i < SaveData.puzzleCompletions.puzzle.Length; i++)
        {
            for(int j = 0; j < SaveData.puzzleCompletions.puzzle[i].mode.Length; j++)
        {
            puzzleStars[i].stars[j].isOn = SaveData.puzzleCompletions.puzzle[i].mode[j];
        }   
        }     
    }

    public void showPuzzleSelectorCanvas()
    {
        gameObject.SetActive(true);
    }

    public void hidePuzzleSelectorCanvas()
    {
        gameObject.SetActive(false);
    }

    public void Back(string scene)
    {
        LoaderSettings loaderSettings = new LoaderSettings
        {
            loaderPreset = LoaderPreset.COTTAGE,
            nextScenes = new string[]
            {
                scene
            }
        };
        LoaderManager.instance.Load(loaderSettings);
    }

    [System.Serializable]
    public class puzzleSelectStars
    {
        public Toggle[] stars;
    }
}
