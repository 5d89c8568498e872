/*
 * Picks the card set from a dropdown. The choice is saved in PlayerPrefs under "cardset", and the
 * scene is reloaded to apply it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SolitaireCardsetSelector : MonoBehaviour {

    public Dropdown dropDown;
    public SolitaireComponent solitairegame;

    void Start(){
        if (dropDown != null && solitairegame != null) {
            // The value is set before the listener is attached, so restoring the saved choice does
            // not trigger a reload.
            dropDown.value = PlayerPrefs.GetInt("cardset", 0);
            dropDown.onValueChanged.AddListener(ChangeCardSet);
        }
    }

    public void ChangeCardSet(int cardsetIndex = 0){
        solitairegame.SaveGameState();
        
        PlayerPrefs.SetInt("cardset", cardsetIndex);
        
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
