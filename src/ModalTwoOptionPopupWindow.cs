/*
 * Two-button popup with chainable setters, mirroring the one-button window. Each button's action
 * setter replaces all of that button's listeners with a close handler followed by the caller's
 * action, so a press closes the window before the action runs. Reset clears the message, restores
 * the original width, and sets both buttons to "Ok" with close-only actions.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class ModalTwoOptionPopupWindow : PopupWindow
{
    public Button leftButton;
    public TextMeshProUGUI leftButtonText;

    public Button rightButton;
    public TextMeshProUGUI rightButtonText;

    public ModalTwoOptionPopupWindow SetLeftButtonText(string text)
    {
        leftButtonText.text = text;
        return this;
    }

    public ModalTwoOptionPopupWindow SetRightButtonText(string text)
    {
        rightButtonText.text = text;
        return this;
    }

    public ModalTwoOptionPopupWindow SetLeftButtonAction(UnityAction action)
    {
        leftButton.onClick.RemoveAllListeners();
        leftButton.onClick.AddListener(() =>
        {
            Close(); 
        });
        leftButton.onClick.AddListener(action);
        return this;
    }

    public ModalTwoOptionPopupWindow SetRightButtonAction(UnityAction action)
    {
        rightButton.onClick.RemoveAllListeners();
        rightButton.onClick.AddListener(() =>
        {
            Close();
        });
        rightButton.onClick.AddListener(action);
        return this;
    }

    public new ModalTwoOptionPopupWindow SetMessageWidth(float width)
    {
        base.SetMessageWidth(width);
        return this;
    }

    /// <summary>
    /// After Reset, both buttons read "Ok", so callers that want different labels must set each one
    /// explicitly.
    /// </summary>
    public new ModalTwoOptionPopupWindow Reset()
    {
        base.Reset();
        SetLeftButtonText("Ok");
        SetLeftButtonAction(() => { });

        SetRightButtonText("Ok");
        SetRightButtonAction(() => { });
        return this;
    }
}
