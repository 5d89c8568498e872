/*
 * Base class for the global popup windows. Init records where the message box starts and how big
 * it is. Open and Close toggle the window and dispatch "globalPopupWindowOpened" or
 * "globalPopupWindowClosed" carrying the window itself, which GlobalPopUpWindows uses to track
 * open windows and lock the screen. Reset and SetMessageWidth work from the values captured by
 * Init, so Init must run first.
 */
using UnityEngine;
using TMPro;

public abstract class PopupWindow : MonoBehaviour
{
    public RectTransform window;

    public TextMeshProUGUI message;
    protected Vector2 messagePosition;
    protected Vector2 messageSizeDelta;
    protected bool initialized = false;

    public void Init()
    {
        // Later calls are ignored, so the first captured layout stays the reference even after
        // SetMessageWidth has changed the box.
        if (initialized) { return; }
        // Capture the current known position/size of the message box.
        messagePosition = message.rectTransform.anchoredPosition;
        messageSizeDelta = message.rectTransform.sizeDelta;
        initialized = true;
    }

    public PopupWindow Open()
    {
        window.gameObject.SetActive(true);

        // The event is sent after the window is activated, and it carries this window so the
        // listener can tell windows apart.
        EventManager.instance.DispatchEvent("globalPopupWindowOpened", new GlobalPopupWindowEvent() { popupWindow = this });

        return this;
    }

    public PopupWindow Close()
    {
        window.gameObject.SetActive(false);

        EventManager.instance.DispatchEvent("globalPopupWindowClosed", new GlobalPopupWindowEvent() { popupWindow = this });

        return this;
    }

    // Default setters
    public PopupWindow SetMessage(string text)
    {
        message.text = text;
        return this;
    }

    // This method resets the window to its default states.
    public PopupWindow Reset()
    {
        SetMessage("");
        SetMessageWidth(messageSizeDelta.x);
        return this;
    }
    
    // Setter to change the width of the message, and keep it centered.
    public PopupWindow SetMessageWidth(float width) {
        // Example: with an original x of 0 and an original width of 1000, a width of 900 gives
        // halfDelta 50. The box moves to x 50 and becomes 900 wide. A width wider than the
        // original moves it left instead.
        float halfDelta = (messageSizeDelta.x - width) / 2;
        message.rectTransform.anchoredPosition = new Vector2(messagePosition.x + halfDelta, messagePosition.y);
        message.rectTransform.sizeDelta = new Vector2(width, messageSizeDelta.y);
        return this;
    }

    /// <summary>
    /// Payload for the open and closed events, identifying which window changed.
    /// </summary>
    public class GlobalPopupWindowEvent
    {
        public PopupWindow popupWindow;
    }
}
