/*
 * Settings menu for the puzzle game: the background setting applies at once, while snap-to-board
 * and mode changes go through a confirmation modal that hides the menu, and each applied setting
 * is also stored in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

public class PuzzleSettingsMenu : MonoBehaviour
{
    public PuzzleGameController controller;
    public ChoosePuzzleFromList controllerPuzzleList;
    public ConfirmModal confirmModal;

    public Toggle showBackgroundToggle;
    public Toggle snapToBoardToggle;
    public Toggle snapToBoardOffToggle;
    public Toggle[] puzzleModeToggles;

    private int selectedGameMode;
    private int lastSelectedGameMode;

    /// <summary>
    /// SetIsOnWithoutNotify syncs the toggles with the controller without firing their change
    /// callbacks, so opening the menu raises no confirmation.
    /// </summary>
    private void OnEnable()
    {
        showBackgroundToggle.SetIsOnWithoutNotify(controller.showPuzzleBackground);
        snapToBoardToggle.SetIsOnWithoutNotify(controller.SnapToBoard);
        puzzleModeToggles[controller.currentPuzzleMode].SetIsOnWithoutNotify(true);

        selectedGameMode = controller.currentPuzzleMode;

        showSettingsMenu();
    }

    public void onBackgroundToggle()
    {
        controller.showPuzzleBackground = showBackgroundToggle.isOn;

        controller.updatePuzzleBackground();

        int playerPref = showBackgroundToggle.isOn ? 1 : 0;
        PlayerPrefs.SetInt("puzzle_showPuzzleBackground", playerPref);
    }

    public void onSnapToBoardToggle()
    {
        confirmModal.SetupModal(onSnapToBoardToggleConfirm, onSnapToBoardToggleDecline);
        hideSettingsMenu();
        confirmModal.showModal();
    }

    public void onSnapToBoardToggleConfirm()
    {
        controller.SnapToBoard = snapToBoardToggle.isOn;
        int playerPref = snapToBoardToggle.isOn ? 1 : 0;
        PlayerPrefs.SetInt("puzzle_snapToBoard", playerPref);

        // Confirming does not reopen the menu; the puzzle restarts with the new setting.
        controller.RestartPuzzle();
    }

    /// <summary>
    /// The toggle already shows the declined value, so both toggles are flipped back and the menu
    /// is shown again.
    /// </summary>
    public void onSnapToBoardToggleDecline()
    {
        if(snapToBoardToggle.isOn)
        {
            snapToBoardToggle.isOn = false;
            snapToBoardOffToggle.isOn = true;
        }
        else
        {
            snapToBoardToggle.isOn = true;
            snapToBoardOffToggle.isOn = false;
        }

        showSettingsMenu();
    }

    public void onPuzzleModeChange(int puzzleMode)
    {
        // Only the toggle being turned on opens the modal. Example: from mode 0, picking mode 2
        // stores last 0 and selected 2, and declining turns toggle 0 back on.
        if(puzzleModeToggles[puzzleMode].isOn)
        {
            lastSelectedGameMode = selectedGameMode;
            selectedGameMode = puzzleMode;
            confirmModal.SetupModal(onPuzzleModeChangeConfirm, onPuzzleModeChangeDecline);
            hideSettingsMenu();
            confirmModal.showModal();
        }
    }

    public void onPuzzleModeChangeConfirm()
    {
        controller.currentPuzzleMode = selectedGameMode;
        PlayerPrefs.SetInt("puzzle_puzzleMode", selectedGameMode);
        // The choice is saved and passed to the puzzle list as well as to the controller.
        controllerPuzzleList.onPuzzleModeChange(selectedGameMode);
    }

    public void onPuzzleModeChangeDecline()
    {
        puzzleModeToggles[lastSelectedGameMode].isOn = true;
        showSettingsMenu();
    }

    public void confirmPuzzleRestart()
    {
        // Restart asks for confirmation but leaves the menu visible; declining does nothing.
        confirmModal.SetupModal(() => { controller.RestartPuzzle(); }, () => {});
        confirmModal.showModal();
    }

    private void showSettingsMenu()
    {
        gameObject.SetActive(true);
    }

    private void hideSettingsMenu()
    {
        gameObject.SetActive(false);
    }
}
