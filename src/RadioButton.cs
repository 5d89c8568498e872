/*
 * Keeps one button of a group checked. Select repaints every RadioButton as unchecked, checks the
 * chosen one, then passes the index to selectionAction if a listener is set. Each RadioButton
 * reads its sprites and text colors from its controller.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RadioButtonController : MonoBehaviour
{
    public RadioButton[] buttons;

    public Sprite checkedSprite;
    public Sprite uncheckedSprite;

    public Color checkedTextColor;
    public Color uncheckedTextColor;

    public System.Action<int> selectionAction;

    public int defaultSelectionIndex;

    void Start() {
        // Clamps the default into range: with 3 buttons a default of 5 becomes 2. With no buttons,
        // Min gives -1, which is reset to 0, and the bounds check below then skips selection.
        defaultSelectionIndex = Mathf.Min(buttons.Length-1, defaultSelectionIndex);
        if (defaultSelectionIndex < 0) { defaultSelectionIndex = 0;  }

        if (defaultSelectionIndex >= 0 && defaultSelectionIndex < buttons.Length && buttons[defaultSelectionIndex] != null) {
            Select(defaultSelectionIndex);
        }
    }

    public void Select(int index) {
        CheckButtonVisual(index);
        selectionAction?.Invoke(index);
    }

    public void CheckButtonVisual(int index) {
        foreach (var button in buttons) {
            button.UncheckButton();
        }
        buttons[index].CheckButton();
    }
}

public class RadioButton : MonoBehaviour
{
    public RadioButtonController radioController;
    public Image buttonBG;
    public TMP_Text buttonText;

    public void CheckButton() {
        buttonBG.sprite = radioController.checkedSprite;
        buttonText.color = radioController.checkedTextColor;
    }

    public void UncheckButton() {
        buttonBG.sprite = radioController.uncheckedSprite;
        buttonText.color = radioController.uncheckedTextColor;
    }
}
