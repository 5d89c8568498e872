using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// Display requirements overview:
// 1. Globally "lock" the screen - i.e., do not let touches bleed past the window - when the window is open.
// 2. Cause other components to "pause" until the window is closed. The best examples of this are SceneNav and the SceneManager.
// 3. Modal windows require buttons to be attached to some control, so they can be closed when a button is pressed.
//
// Available Dialogs:
//  1. Modal - has a message and a single button. Perfect for "alert()"
//  2. Two-Option Modal - has a message and two buttons. Perfect for "ok" or "cancel".
//  3. Progress Popup - has a message, a status message and a progress bar.

public class GlobalPopUpWindows : MonoBehaviour
{
    // Singleton
    public static GlobalPopUpWindows instance;
    /// <summary>
    /// Full-screen blocker, shown while any popup is open.
    /// </summary>
    public RectTransform background;

    // Containers
    public ModalPopupWindow modalPopup;
    public ModalTwoOptionPopupWindow modalTwoOptionPopup;
    public ProgressPopupWindow progressPopup;

    /// <summary>
    /// Popups that are currently open. The blocker hides only when this set is empty.
    /// </summary>
    public HashSet<object> lockObjects = new HashSet<object>();

    void Awake()
    {
        // Singleton
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);

            // Listen to pop up event
            EventManager.instance.AddEventListener("globalPopupWindowOpened", PopUpWindowOpened);
            EventManager.instance.AddEventListener("globalPopupWindowClosed", PopUpWindowClosed);
        }
        else
        {
            // A duplicate is destroyed, but the lines below still call Init on its windows, and
            // its OnDestroy removes the shared listeners.
            Destroy(gameObject);
        }

        // Initialize popup windows
        modalPopup.Init();
        modalTwoOptionPopup.Init();
        progressPopup.Init();
    }

    void OnDestroy()
    {
        // Remove pop up event
        EventManager.instance.RemoveEventListener("globalPopupWindowOpened", PopUpWindowOpened);
        EventManager.instance.RemoveEventListener("globalPopupWindowClosed", PopUpWindowClosed);
    }

    void PopUpWindowOpened(object e)
    {
        PopupWindow.GlobalPopupWindowEvent eventData = e as PopupWindow.GlobalPopupWindowEvent;
        lockObjects.Add(eventData.popupWindow);

        // Always true after Add, so any open popup shows the blocker and turns off scene
        // navigation.
        if (lockObjects.Count != 0)
        {
            background.gameObject.SetActive(true);
            EventManager.instance.DispatchEvent("setSceneNavigation", new SceneNavEnableEvent(this, false));
        }
    }

    void PopUpWindowClosed(object e)
    {
        PopupWindow.GlobalPopupWindowEvent eventData = e as PopupWindow.GlobalPopupWindowEvent;
        // Because this is a set, one close cancels any number of opens of the same window.
        lockObjects.Remove(eventData.popupWindow);

        if (lockObjects.Count == 0)
        {
            background.gameObject.SetActive(false);
            EventManager.instance.DispatchEvent("setSceneNavigation", new SceneNavEnableEvent(this, true));
        }
    }
}
