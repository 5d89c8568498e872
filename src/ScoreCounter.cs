/*
 * Shows the current game's score and keeps it up to date. It rebinds to the game state on each
 * progress update and rewrites the label on each state update. Subclasses change what is shown by
 * overriding Value.
 */
using UnityEngine;
using TMPro;

public class ScoreCounter : MonoBehaviour
{
    [SerializeField]
    private TMP_Text label;

    protected GameState currentGameState;

    protected virtual int Value => currentGameState.Score;

    private void Start()
    {
        // currently need offset to fit it in the score card background
        float screenAspect = (float)Screen.width / Screen.height;

        float aspectThreshold = 1.75f; 

        // A 1920x1080 screen (about 1.78) keeps its position; a 1024x768 screen (about 1.33) moves
        // the parent 35 units to the right.
        if (screenAspect < aspectThreshold)
        {
            gameObject.transform.parent.transform.position += new Vector3(35, 0, 0);
        }

        OnProgressUpdate();
        UserProgress.Current.ProgressUpdate += OnProgressUpdate;
    }

    private void OnDestroy()
    {
        UserProgress.Current.ProgressUpdate -= OnProgressUpdate;

        if (currentGameState != null)
        {
            currentGameState.StateUpdate -= OnStateUpdate;
        }
    }

    private void OnProgressUpdate()
    {
        GameState gameState = UserProgress.Current.GetGameState<GameState>(UserProgress.Current.CurrentGameId);

        // Unsubscribing from the previous state first keeps only one StateUpdate subscription at a
        // time.
        if (currentGameState != null)
        {
            currentGameState.StateUpdate -= OnStateUpdate;
        }

        currentGameState = gameState;

        if (gameState == null)
        {
            return;
        }

        OnStateUpdate();
        gameState.StateUpdate += OnStateUpdate;
    }

    private void OnStateUpdate()
    {
        label.text = Value.ToString();
    }
}
