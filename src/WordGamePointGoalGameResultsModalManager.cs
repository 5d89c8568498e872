/*
 * Extends the base results modal for the word game. FillWordGameModalValues fills the shared
 * fields through FillModalValues. It then rewrites the header, the bonus line, the star and the
 * position of the currency group, depending on whether the puzzle was daily, a first completion or
 * a repeat. Last, it resets every button and re-enables up to three through SetupButton, each with
 * a label, a light or dark style and an action.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using PlayFab;
using PlayFab.ClientModels;
using BizzyBeeGames.WordGame;

public class WordGamePointGoalGameResultsModalManager : PointGoalGameResultModalManager
{
    [Serializable]
    public class ModalButton
    {
        public Image buttonImage;
        public TMP_Text buttonText;
        public Button buttonComponent;
    }

    [Serializable]
    public class ButtonSetup
    {
        public bool outlineMode;
        public string text;
        public UnityAction onClickAction;
    }

    public GameObject star;

    public RectTransform currencyEarnedGroup;

    public GameManager gameManager;

    [Header("Button Customization")]
    public ModalButton[] modalButtons;
    public Sprite darkButtonBGSprite;
    public Color darkButtonTextColor;
    public Sprite lightButtonBGSprite;
    public Color lightButtonTextColor;

    public void FillWordGameModalValues(int points, int score, int highScore, int earnedToday, int dailyGoal, bool firstCompletion, int firstCompletionBonus, 
        bool won = false, int timerMinutesRemaining = 0, int bonusAmount = 0, WordGamePuzzleCompleteEventData eventData = null, int hintBonus = 0)
    {
        FillModalValues(points, score, highScore, earnedToday, dailyGoal, won, timerMinutesRemaining, bonusAmount);

        // eventData is read here without a null check, so callers pass the puzzle's event data
        // despite its null default.
        if (eventData.isDailyPuzzle)
        {
            headerText.text = "daily challenge";
            scoreHighScoreText.text = "Hint bonus: " + hintBonus;
            scoreHighScoreText.alignment = TextAlignmentOptions.Midline;
            star.SetActive(false);
            // The currency group sits at -209 when a bonus line is shown (the daily hint bonus or
            // the first-completion bonus). It moves up to -153 when the bonus line is empty.
            currencyEarnedGroup.anchoredPosition = new Vector2(currencyEarnedGroup.anchoredPosition.x, -209f);
        }
        else
        {
            // puzzleIndex is zero-based, so index 4 shows as "level 5".
            headerText.text = string.Format("level {0}", eventData.puzzleIndex + 1);
            if (firstCompletion)
            {
                scoreHighScoreText.text = "1st time completion bonus: " + firstCompletionBonus;
                scoreHighScoreText.alignment = TextAlignmentOptions.MidlineRight;
                star.SetActive(true);
                currencyEarnedGroup.anchoredPosition = new Vector2(currencyEarnedGroup.anchoredPosition.x, -209f);
            }
            else
            {
                scoreHighScoreText.text = "";
                scoreHighScoreText.alignment = TextAlignmentOptions.Midline;
                star.SetActive(false);
                currencyEarnedGroup.anchoredPosition = new Vector2(currencyEarnedGroup.anchoredPosition.x, -153f);
            }
        }

        // Every button is cleared and hidden first, so listeners from an earlier fill do not stack
        // up. Buttons not set up below stay hidden; a daily puzzle, for example, leaves button 2
        // hidden.
        foreach (var button in modalButtons)
        {
            button.buttonComponent.onClick.RemoveAllListeners();
            button.buttonImage.gameObject.SetActive(false);
        }

        // "Done playing" is dark on daily puzzles, where only two buttons appear, and outlined
        // otherwise.
        SetupButton(0, new ButtonSetup() { text = "Done playing", outlineMode = !eventData.isDailyPuzzle, onClickAction = DonePlayingGarden });

        // A daily puzzle or the last puzzle in a category offers category selection on the main
        // screen instead of the next level.
        if (eventData.isDailyPuzzle || eventData.lastPuzzleInCategory)
        {
            SetupButton(1, new ButtonSetup() { text = "<size=50>Select category</size>", outlineMode = false, onClickAction = () => {
                UIScreenController.Instance.ShowDefault("main"); } });
        }
        else
        {
            SetupButton(1, new ButtonSetup() { text = "Next level", outlineMode = false, onClickAction = () => {
                GameManager.Instance.OnCompleteScreenShown(); } });
        }

        if (!eventData.isDailyPuzzle)
        {
            SetupButton(2, new ButtonSetup() { text = "Select level", outlineMode = true, onClickAction = () => {
                UIScreenController.Instance.Show("cottageCategories", false, false, false, Tween.TweenStyle.EaseIn, null, data: gameManager.ActiveCategory); } });
        }
    }

    public void SetupButton(int buttonIndex, ButtonSetup setupData)
    {
        ModalButton modalButton = modalButtons[buttonIndex];
        modalButton.buttonImage.gameObject.SetActive(true);
        modalButton.buttonText.text = setupData.text;
        if (setupData.outlineMode)
        {
            modalButton.buttonImage.sprite = lightButtonBGSprite;
            modalButton.buttonText.color = lightButtonTextColor;
        }
        else
        {
            modalButton.buttonImage.sprite = darkButtonBGSprite;
            modalButton.buttonText.color = darkButtonTextColor;
        }
        // The listener runs the action first and then deactivates this modal's GameObject, so
        // every configured button also closes the modal.
        modalButton.buttonComponent.onClick.AddListener(() => {
            setupData.onClickAction();
            gameObject.SetActive(false);});
    }
}
