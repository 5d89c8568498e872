/*
 * Runs a TriPeaks tutorial on a fixed board read from a text resource. Starting begins a new game,
 * loads that board, blocks talon dealing and disables the PlayFab reporter, and stopping reverses
 * all of these. While active, each frame decides whether dealing is allowed, advances a step
 * counter as specific stacks empty, and shows only the matching text. Stack indices are fixed
 * positions in the game's stack list, so the board file and the checks must agree.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class TripeaksTutorial : MonoBehaviour
{
    public Canvas canvas;
    public SolitaireComponent solitaire;
    public SolitaireStateManager stateManager;
    public TripeaksPlayFabManager playFabManager;
    
    private RectTransform canvasRectTransform;

    public Text[] tutorialTexts;
    /// <summary>
    /// Runs from 0 to 6, only moves forward, and is the index of the visible text.
    /// </summary>
    public int curTutorialStep = 0;
    public GameObject tutorialUIParent;
    public bool tutorialActive = false;


    private void OnEnable()
    {
        // Only TriPeaks hooks StopTutorial to new games, judged by the game type at enable and
        // disable time.
        if (SolitaireComponent.solitaireName == SolitaireGame.TRIPEAKS) {
            solitaire.OnNewGame += StopTutorial;
        }
    }

    private void OnDisable()
    {
        if (SolitaireComponent.solitaireName == SolitaireGame.TRIPEAKS) {
            solitaire.OnNewGame -= StopTutorial;
        }
    }

    


    private void Start(){
        

        canvasRectTransform = canvas.GetComponent<RectTransform>();
    }

    public void StopTutorial(){
        curTutorialStep = 0;
        tutorialUIParent.SetActive(false);
        solitaire.game.FindStack<SolitaireEngine.Talon>().talonDealEnabled = true;
        tutorialActive = false;
        // Re-enabling the reporter resubscribes it to win and loss events through its OnEnable.
        playFabManager.enabled = true;
    }

    public void StartTutorial(){
        // Start new game
        solitaire.NewGame();
        // Set stack db
        solitaire.game.comboBonusCardLocations.Clear();

        // Dealing stays blocked until Update finds that CanDealFromTalon holds.
        solitaire.game.FindStack<SolitaireEngine.Talon>().talonDealEnabled = false;

        // Parse TriPeaks/tutorial text asset to lines
        var textAsset = Resources.Load<TextAsset>("Games/TriPeaks/tutorial");
        // Splits on CRLF, CR or LF. Any blank lines this leaves are skipped by the loader.
        string[] lines = Regex.Split(textAsset.text, "\r\n|\r|\n");
        // Set all stacks based on text asset
        stateManager.LoadBoardStateFromTextLines(lines);
        
        // Initialize stepping with 0
        curTutorialStep = 0;
        tutorialUIParent.SetActive(true);

        // Turn off totals in playfab manager
        tutorialActive = true;
        // Disabling runs the reporter's OnDisable, which unhooks win and loss reporting during the
        // tutorial.
        playFabManager.enabled = false;
    }

    private void Update(){
        
        if (tutorialActive == false || !tutorialUIParent.activeSelf) {
            return;
        }
        // Recomputed every frame, so dealing is open only while the board sits at the dealing
        // step.
        solitaire.game.FindStack<SolitaireEngine.Talon>().talonDealEnabled = CanDealFromTalon();
        

        // Step forward to next text

        // Step 1 -> 2
        if (curTutorialStep == 0) {
            if (DetectStepTwo())
                curTutorialStep = 1;
        }
        // Step 2 -> 3
        if (curTutorialStep == 1) {
            if (DetectStepThree())
                curTutorialStep = 2;
        }
        // Step 3 -> 5
        if (curTutorialStep == 2) {
            if (DetectStepFive())
                curTutorialStep = 3;
        }
        // Step 5 -> 6
        if (curTutorialStep == 3) {
            if (DetectStepSix())
                curTutorialStep = 4;
        }
        // Step 6 -> 7
        if (curTutorialStep == 4) {
            if (DetectStepSeven())
                curTutorialStep = 5;
        }
        // Step 7 -> 8
        if (curTutorialStep == 5) {
            if (DetectStepCompleted())
                curTutorialStep = 6;
        }

        // Display current text by disabling all text and enabling the current text.
        for (int i = 0; i < tutorialTexts.Length; i++) {
            tutorialTexts[i].enabled = (i == curTutorialStep);
        }
    }

    /// <summary>
    /// True only when every listed stack holds a card; with no indices, it returns true.
    /// </summary>
    private bool checkIfStacksOccupied(List<SolitaireEngine.SolStack> stacks, params int[] indices){
        foreach (var index in indices) {
            if (stacks[index].Count == 0) {
                return false;
            }
        }
        return true;
    }

    private bool checkIfStacksEmpty(List<SolitaireEngine.SolStack> stacks, params int[] indices){
        foreach (var index in indices) {
            if (stacks[index].Count > 0) {
                return false;
            }
        }
        return true;
    }

    private bool DetectStepOne(){
        return checkIfStacksOccupied(solitaire.game.stacks, 2, 6, 7, 13, 14, 15, 22, 23, 24, 25);
    }

    /// <summary>
    /// Each detector needs the stacks cleared so far to be empty and the rest to still hold cards.
    /// Here, stack 22 must be emptied while nine others stay occupied.
    /// </summary>
    private bool DetectStepTwo(){
        return checkIfStacksOccupied(solitaire.game.stacks, 2, 6, 7, 13, 14, 15, 23, 24, 25) 
            && checkIfStacksEmpty(solitaire.game.stacks, 22);
    }

    private bool DetectStepThree(){
        return checkIfStacksOccupied(solitaire.game.stacks, 2, 6, 7, 13, 14, 15, 23) 
            && checkIfStacksEmpty(solitaire.game.stacks, 22, 24, 25);
    }

    private bool DetectStepFour(){
        return checkIfStacksOccupied(solitaire.game.stacks, 2, 6, 7, 13, 14, 23) 
            && checkIfStacksEmpty(solitaire.game.stacks, 22, 24, 25, 15);
    }

    private bool DetectStepFive(){
        return checkIfStacksOccupied(solitaire.game.stacks, 2, 6, 7, 13) 
            && checkIfStacksEmpty(solitaire.game.stacks, 22, 24, 25, 15, 14, 23);
    }

    private bool DetectStepSix(){
        return checkIfStacksOccupied(solitaire.game.stacks, 2) 
            && checkIfStacksEmpty(solitaire.game.stacks, 22, 24, 25, 15, 14, 23, 6, 7, 13);
    }

    /// <summary>
    /// The board from step six plus an Ace as the last card of stack 29, the card on top.
    /// </summary>
    private bool CanDealFromTalon(){
        return checkIfStacksOccupied(solitaire.game.stacks, 2) 
            && checkIfStacksEmpty(solitaire.game.stacks, 22, 24, 25, 15, 14, 23, 6, 7, 13)
            && solitaire.game.stacks[29][solitaire.game.stacks[29].Count-1].rank == SolitaireEngine.Rank.Ace;
    }

    /// <summary>
    /// Wants a Two on top instead, so covering the Ace with a Two closes dealing again.
    /// </summary>
    private bool DetectStepSeven(){
        return checkIfStacksOccupied(solitaire.game.stacks, 2) 
            && checkIfStacksEmpty(solitaire.game.stacks, 22, 24, 25, 15, 14, 23, 6, 7, 13)
            && solitaire.game.stacks[29][solitaire.game.stacks[29].Count-1].rank == SolitaireEngine.Rank.Two;
    }

    private bool DetectStepCompleted(){
        return checkIfStacksEmpty(solitaire.game.stacks, 2, 6, 7, 13, 14, 15, 22, 23, 24, 25);
    }

    /// <summary>
    /// Maps a world point through the canvas camera to viewport coordinates from 0 to 1, then
    /// scales to the canvas size and centres the origin. For example, viewport (0.75, 0.5) on an
    /// 800x600 canvas gives (200, 0).
    /// </summary>
    public Vector2 TransformWorldPointToCanvasPoint(Vector3 worldPosition){
        Camera viewCamera = canvas.worldCamera;

        Vector2 viewSize = canvasRectTransform.sizeDelta;

        Vector3 worldObjectScreenPosition = viewCamera.WorldToViewportPoint(worldPosition);

        Vector2 localPoint = new Vector2(
            (worldObjectScreenPosition.x * viewSize.x) - (canvasRectTransform.sizeDelta.x * 0.5f),
            (worldObjectScreenPosition.y * viewSize.y) - (canvasRectTransform.sizeDelta.y * 0.5f)
        );
        return localPoint;
    }
}
