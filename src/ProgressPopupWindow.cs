/*
 * Popup with a progress bar and a status line. SetProgress clamps its value to the range 0 to 1,
 * so 1.4 shows as a full bar and -0.2 as empty. Reset also empties the bar and clears the status
 * text.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class ProgressPopupWindow : PopupWindow
{
    public Slider progressBar;
    public TextMeshProUGUI statusMessage;

    public ProgressPopupWindow SetProgress(float normalizedProgress)
    {
        progressBar.value = Mathf.Clamp01(normalizedProgress);
        return this;
    }

    public ProgressPopupWindow SetStatusMessage(string text) {
        statusMessage.text = text;
        return this;
    }

    public new ProgressPopupWindow SetMessageWidth(float width)
    {
        base.SetMessageWidth(width);
        return this;
    }

    public new ProgressPopupWindow Reset()
    {
        base.Reset();
        SetProgress(0);
        SetStatusMessage("");
        return this;
    }
}
