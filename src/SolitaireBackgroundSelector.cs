/*
 * Applies a background sprite chosen by index. The index is saved in PlayerPrefs and can be picked
 * from an optional dropdown. Awake applies the saved choice, and Start reapplies it with the
 * configured default as fallback and wires up the dropdown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SolitaireBackgroundSelector : MonoBehaviour
{
    public string backgroundKey = "solitaireBackground";
    public SpriteRenderer background;
    public Dropdown dropDown;

    public int defaultBackground;

	private void Awake(){
		SetBackground();	
	}

	private void Start()
    {
		var backgroundIndex = PlayerPrefs.GetInt(backgroundKey, defaultBackground);
		SetBackground(backgroundIndex);
		if (dropDown != null){
        	dropDown.onValueChanged.AddListener(ChangeBackground);

			dropDown.value = PlayerPrefs.GetInt(backgroundKey, defaultBackground);
		}
        
    }

    public void ChangeBackground(int backgroundIndex = 0){
        PlayerPrefs.SetInt(this.backgroundKey, backgroundIndex);
        SetBackground(backgroundIndex);
    }

    public void SetBackground(int backgroundIndexOverride = 0){
		var backgroundIndex = backgroundIndexOverride;
		// Index 0 also means "use the saved value", so passing 0 cannot replace a saved nonzero
		// choice.
		if (backgroundIndexOverride == 0){
        	backgroundIndex = PlayerPrefs.GetInt(this.backgroundKey, 0);
		}
        // Sprite names are one-based, so index 2 loads bg3. If the sprite is missing, the current
        // sprite stays.
        Sprite backgroundSprite = Resources.Load<Sprite>(string.Format("Images/TriPeaks/bg{0}", backgroundIndex+1));
		
		
        if (backgroundSprite != null){
            background.sprite = backgroundSprite;

        }

    }
}
