/*
 * Drives one level-select button. SetButtonStatus stores the category and the zero-based level
 * index, then switches between the locked and unlocked visuals and shows either the gold or the
 * white star. OnClick starts that level through GameManager and shows the "game" screen, but only
 * when the button is unlocked.
 */
using UnityEngine;
using UnityEngine.UI;
using BizzyBeeGames.WordGame;
using TMPro;

public class PuzzleButton : MonoBehaviour
{
    public GameObject LockedModeParts;
    public GameObject UnlockedModeParts;

    public TMP_Text lockLevelNumberText;
    public TMP_Text unlockLevelNumberText;

    public Image starGoldImage;
    public Image starWhiteImage;

    public bool locked;
    public string puzzleCategoryId;
    public int puzzleLevelNumber = 0;

    public void SetLevelNumber(int number)
    {
        // D2 pads to at least two digits, so 7 shows as "07" and 123 stays "123"; the locked and
        // unlocked labels always show the same text.
        lockLevelNumberText.text = unlockLevelNumberText.text = number.ToString("D2");
    }

    public void SetButtonStatus(string categoryId, int levelIndex, bool locked, bool starred)
    {
        puzzleCategoryId = categoryId;
        this.locked = locked;
        if (locked)
        {
            LockedModeParts.SetActive(true);
            UnlockedModeParts.SetActive(false);
        }
        else
        {
            UnlockedModeParts.SetActive(true);
            LockedModeParts.SetActive(false);
            starGoldImage.enabled = starred;
            starWhiteImage.enabled = !starred;
        }

        puzzleLevelNumber = levelIndex;
        // The stored index stays zero-based while the label is one-based, so index 0 shows as
        // "01".
        SetLevelNumber(levelIndex + 1);
    }

	public void OnClick()
	{
        if (!locked)
        {
            GameManager.Instance.StartLevel(puzzleCategoryId, puzzleLevelNumber);
            UIScreenController.Instance.Show("game", false, true, false, Tween.TweenStyle.EaseOut, null, null);
        }
	}
}
