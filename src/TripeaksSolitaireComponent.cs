/*
 * TriPeaks table component: it names the game in Awake, always creates a TripeaksSolGame, and at
 * start hooks late update, stats update and loss. Late update pulses the top card of each bonus
 * location, stats update shows the combo count, and a loss opens the result popup unless the
 * tutorial is active.
 */
using SolitaireEngine;
using UnityEngine;
using static RewardsManager;

public class TripeaksSolitaireComponent : SolitaireComponent
{
    public void Awake()
    {
        // Set before Start, as the tutorial reads it when it is enabled.
        solitaireName = SolitaireGame.TRIPEAKS;
        OnSolitaireComponentStart += OnStart;
    }

    protected override SolGame InstantiateGameClass(string file, GameInfo gameInfo)
    {
        return new TripeaksSolGame();
    }

    private void OnStart()
    {
        OnLateUpdate += LateUpdateStep;
        OnUpdateGameStats += DisplayCombo;
        OnGameLoss += LostGame;
    }

    private void LateUpdateStep()
    {
        // Each late update with all three conditions true starts one pulse coroutine for every
        // bonus location whose stack still has cards.
        if (game.comboBonusCardLocations.Count > 0 && bonusCardsStatus == BonusCards.ON 
                && bonusCardColorPulseCompleted)
        {
            foreach (var comboBonusCardLocation in game.comboBonusCardLocations)
            {
                SolStack bonusCard = game.stacks[comboBonusCardLocation];
                if (bonusCard.Count > 0)
                {
                    StartCoroutine(pulseColorOfTopCardInStack(bonusCard, pulseTime, pulseColor, pulseColorEnd));
                }
            }
        }
    }

    private void DisplayCombo()
    {
        if (comboText != null)
        {
            // Concatenating with "" turns the int combo into text.
            comboText.text = "" + game.combo;
        }
    }

    private void LostGame()
    {
        Utility.Log("Hey this is where we call cloudscriot for the loss!");
        // Check if game is TripeaksTutorial, if it is don't call endgame functions
        bool callEndGameFunctions = true;
        // FindObjectOfType returns null when no tutorial exists, which leaves the end-game popup,
        // fade and loss sound enabled.
        TripeaksTutorial tutorial = FindObjectOfType<TripeaksTutorial>();
        if (tutorial != null && tutorial.tutorialActive)
        {
            callEndGameFunctions = false;
        }
        if (callEndGameFunctions)
        {
            gameResultPopup.SetActive(true);
            StartCoroutine(this.showEndGameCanvasGroup(gameResultPopup.GetComponent<CanvasGroup>(), -1f, -1f));
            SoundEffectsComponent.PlayEffect(SoundEffect.Loss);
        }
    }
}
