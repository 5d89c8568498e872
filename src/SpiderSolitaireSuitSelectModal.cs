using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Modal for choosing the suit count. Options 0, 1 and 2 map to Select1Suit, Select2Suit and
/// Select4Suit and are stored under PreferredSpiderSuit.
/// </summary>
public class SpiderSolitaireSuitSelectModal : MonoBehaviour {
    public GameObject closeButton;
    public Button overlayButton;

    public SuitButton[] suitButtons;

    [Serializable]
    public class SuitButton {
        public GameObject button;
        public Image radioButton;
    }

    public TMP_Text message;

    [SerializeField] private Sprite radioButtonActiveSprite;
    [SerializeField] private Sprite radioButtonInactiveSprite;

    // Invoked after the modal is closed, for use with abstractions of this class
    // to handle further processing after the modal is closed.
    public System.Action onCloseModal;

    // Invoked after the modal is opened, for use with abstractions of this class
    // to handle further processing after the modal is opened.
    public System.Action onOpenModal;

    // Invoked when the Confirm Button is pressed, after the modal is closed,
    // for use with abstractions of this class to handle further processing after the modal
    // is confirmed and closed.
    public System.Action onConfirmAndClose;

    /// <summary>
    /// For when the player selects an option. This could be triggered even
    /// when in First Run Mode.
    /// </summary>
    public System.Action<int> onSelectOption;

    private int selectedOption = 0;

    private void Awake() {
        // The saved preference goes into both the modal and SpiderSolitaireComponent, so Confirm
        // reloads only when the choice differs. Values other than 1 or 2 show the one-suit option.
        int selectedOption = PlayerPrefs.GetInt("PreferredSpiderSuit", 0);

        this.selectedOption = selectedOption;
        SpiderSolitaireComponent.SelectedSpiderSuitIndex = selectedOption;

        switch (SpiderSolitaireComponent.SelectedSpiderSuitIndex) {
            case 1:
                this.Select2Suit();
                break;
            case 2:
                this.Select4Suit();
                break;
            default:
                this.Select1Suit();
                break;
        }

        // Game option mode is the default; OpenModalFirstRunMode replaces it after opening.
        this.SetToGameOptionMode();
    }

    public void CloseModal() {
        base.gameObject.SetActive(false);
        onCloseModal?.Invoke();
    }

    #region Mode Functions
    public void OpenModalFirstRunMode() {
        // The mode is set after activation, because the first activation runs Awake, which would
        // otherwise reset it to game option mode.
        OpenModal();
        SetToFirstRunMode();
    }

    public void OpenModalGameOptionMode() {
        OpenModal();
        SetToGameOptionMode();
    }

    private void OpenModal() {
        base.gameObject.SetActive(true);
        onOpenModal?.Invoke();
    }

    /// <summary>
    /// Sets to First Run Mode
    /// First Run Mode is opened only when the player first plays Spider Solitaire.
    /// </summary>
    private void SetToFirstRunMode() {
        this.SetMessage("Select the number of suits you want to play with.");
        // With no close button and no overlay dismissal, the player has to confirm a choice.
        this.ShowCloseButton(false);
    }

    /// <summary>
    /// Opens the modal in the Game Mode.
    /// Game Mode is for when the player wants to change the suit but is currently
    /// playing a game already.
    /// </summary>
    private void SetToGameOptionMode() {
        this.SetMessage("Changing games will end your current game. Your progress will be lost.");
        this.ShowCloseButton(true);
    }
    #endregion

    public void Confirm() {
        // Closes and runs the callbacks before comparing options, so they fire even when nothing
        // changed.
        this.CloseModal();
        onConfirmAndClose?.Invoke();

        //Check prefers suit and selected suit
        if (this.selectedOption != SpiderSolitaireComponent.SelectedSpiderSuitIndex) {
            SpiderSolitaireComponent.SelectedSpiderSuitIndex = this.selectedOption;
            PlayerPrefs.SetInt("PreferredSpiderSuit", this.selectedOption);

            // Reloading the active scene starts a new game with the new suit count and ends the
            // current one.
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }

    #region Radio Button Functions
    public void Select1Suit() {
        PressedRadioButton(0);
    }

    public void Select2Suit() {
        PressedRadioButton(1);
    }

    public void Select4Suit() {
        PressedRadioButton(2);
    }

    private void PressedRadioButton(int value) {
        this.selectedOption = value;
        ShowSelectedSuitButton(value);
        // Also fires from Awake while the saved option is restored.
        onSelectOption?.Invoke(value);
    }

    /// <summary>
    /// Each index in suitButtons must match its option value, 0 to 2.
    /// </summary>
    public void ShowSelectedSuitButton(int value) {
        for (int i = 0; i < suitButtons.Length; i++) {
            if (i == value) {
                suitButtons[i].radioButton.sprite = radioButtonActiveSprite;
            } else {
                suitButtons[i].radioButton.sprite = radioButtonInactiveSprite;
            }
        }
    }
    #endregion
    #region UI
    #region Message
    public void SetMessage(string text) {
        if (message != null) {
            message.text = text;
        }
    }
    #endregion

    public void ShowCloseButton(bool active) {
        //Close button
        if (this.closeButton != null) {
            this.closeButton.SetActive(active);
        }

        //Overlay button
        if (this.overlayButton != null) {
            // Listeners are cleared on every mode change, so the overlay never holds duplicate
            // CloseModal calls and stays inert in first run mode.
            this.overlayButton.onClick.RemoveAllListeners();
            if (active) {
                this.overlayButton.onClick.AddListener(this.CloseModal);
            }
        }
    }
    #endregion
}
