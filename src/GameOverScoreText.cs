/*
 * Shows the current game's score in a TextMeshPro label by substituting it for the placeholder in
 * a template string. It refreshes whenever UserProgress raises ProgressUpdate.
 */
using UnityEngine;
using TMPro;
public class GameOverScoreText : MonoBehaviour
{
    public TextMeshProUGUI modalScoreText;
    public string textToPrint = "you earned $score points!";
    public string textToPrintIfError = "the game has ended!";
    public string replaceString = "$score";

    // Start is called before the first frame update
    void Start()
    {
        modalScoreText = GetComponent<TextMeshProUGUI>();
        // The matching unsubscribe in OnDestroy stops the shared UserProgress from calling into a
        // destroyed label.
        UserProgress.Current.ProgressUpdate += DisplayText;
        DisplayText();
    }

    private void OnDestroy()
    {
        UserProgress.Current.ProgressUpdate -= DisplayText;
    }

    public void DisplayText()
    {
        GameState current = UserProgress.Current.GetGameState<GameState>(UserProgress.Current.CurrentGameId);
        if (current == null)
        {
            modalScoreText.text = textToPrintIfError;
        }
        else
        {
            modalScoreText.text = textToPrint.Replace(replaceString, current.Score + "");

        }
    }
}
