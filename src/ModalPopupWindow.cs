/*
 * One-button popup with setters that return the window, so calls chain. A press always closes the
 * window and then runs the caller's action.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class ModalPopupWindow : PopupWindow
{
    public Button button;
    public TextMeshProUGUI buttonText;

    public ModalPopupWindow SetButtonText(string text)
    {
        buttonText.text = text;
        return this;
    }

    public ModalPopupWindow SetButtonAction(UnityAction action)
    {
        // Removing all listeners first means each call replaces the previous action instead of
        // adding to it.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            Close(); 
        });
        button.onClick.AddListener(action);
        return this;
    }

    /// <summary>
    /// Declared with new, so it hides the base Reset only for calls made through a ModalPopupWindow
    /// reference. Through a PopupWindow reference, only the message is cleared, and the label and
    /// action are kept.
    /// </summary>
    public new ModalPopupWindow Reset()
    {
        base.Reset();
        SetButtonText("Ok");
        SetButtonAction(() => { });
        return this;
    }

    public new ModalPopupWindow SetMessageWidth(float width) {
        base.SetMessageWidth(width);
        return this;
    }

    public ModalPopupWindow OpenSimpleWindow(string message, string buttonText) {
        this.Reset().SetButtonText(buttonText).SetMessage(message).Open();
        return this;
    }
}
