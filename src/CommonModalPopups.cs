/*
 * Static helpers that show the game's standard message popups through the shared
 * GlobalPopUpWindows instance, each with fixed text and a fixed button label. One-button variants
 * go through modalPopup.OpenSimpleWindow, which resets the window before opening it, and then may
 * narrow the message. Two-option variants all go through genericErrorTwoOptionModal, which resets
 * modalTwoOptionPopup, wires "Try again" and "Cancel", and opens it. Callers pass optional
 * callbacks, and the window classes close the popup before running them. Every helper reads
 * GlobalPopUpWindows.instance, so it must already have been set by that component's Awake.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public static class CommonModalPopups
{
    public static void DisplayInsufficientFundsModal()
    {
        // Passing null is harmless, because the button handler invokes the callback with ?. and
        // then only closes the menus.
        DisplayInsufficientFundsModal(null);
    }

    public static void DisplayInsufficientFundsModal(Action cancelAction)
    {
        GlobalPopUpWindows.instance.modalPopup
            .OpenSimpleWindow("Oh, no – you have used up\nyour budget. That’s ok, you can\nplay games to earn rewards.", "Ok")
            .SetMessageWidth(903f)
            .SetButtonAction(() =>
            {
                // The caller's callback runs before the fix and decorate menus are closed.
                cancelAction?.Invoke();
                CloseFixDecorateMenus();
            });
    }

    public static void DisplaySessionExpiredError(Action cancelAction)
    {
        GlobalPopUpWindows.instance.modalPopup
            .OpenSimpleWindow("Your session has expired.\nPlease use the button below to\nreturn to the Login screen and re-login.", "Re-login")
            .SetMessageWidth(903f)
            .SetButtonAction(() =>
            {
                cancelAction?.Invoke();
                // The callback runs before the scene change, while the current scene's objects
                // still exist.
                SceneManager.LoadScene("LoginScene");
            });
    }

    /// <summary>
    /// Each step has its own try so that an exception in one does not skip the later ones.
    /// FindObjectOfType returns null when no active object of that type exists, and ?. then skips
    /// the call.
    /// </summary>
    private static void CloseFixDecorateMenus()
    {
        // close decoration context menu if open
        try { UnityEngine.Object.FindObjectOfType<DecorationContextMenu>()?.Close(); } catch {}

        // disable decorate mode if needed
        try { UnityEngine.Object.FindObjectOfType<DecorationManager>()?.DisableDecorationMode(); } catch {}

        // disable fix mode if needed
        try { UnityEngine.Object.FindObjectOfType<FixManager>()?.DisableFixMode(); } catch {}
    }

    public static void DisplayInternetLostModal()
    {
        // No action is set after OpenSimpleWindow, so the button keeps the close-only action
        // installed by Reset, and "Try again" just dismisses the window.
        GlobalPopUpWindows.instance.modalPopup
            .OpenSimpleWindow("Unable to connect to the server.  Please check your internet connection or firewall settings and try again.", "Try again")
            .SetMessageWidth(900f);
    }

    public static void DisplayPlayfabGenericErrorModal()
    {
        GlobalPopUpWindows.instance.modalPopup
            .OpenSimpleWindow("Our apologies, we are currently experiencing technical difficulties. Please try again later.", "Try again");
    }

    public static void DisplayPlayfabServiceUnavailableErrorModal()
    {
        GlobalPopUpWindows.instance.modalPopup
            .OpenSimpleWindow("Our apologies, the server is unavailable. Please try again.", "Try again");
    }

    private static void genericErrorTwoOptionModal(string message, Action tryAgainAction = null, Action cancelAction = null, float messageWidth = -1)
    {
        GlobalPopUpWindows.instance.modalTwoOptionPopup.Reset()
            .SetLeftButtonText("Try again")
            .SetLeftButtonAction(() =>
            {
                tryAgainAction?.Invoke();
            })
            .SetRightButtonText("Cancel")
            .SetRightButtonAction(() =>
            {
                cancelAction?.Invoke();
            })
            .SetMessage(message)
            .Open();

        // The width is applied after Open. The default of -1 keeps the original width that Reset
        // restored.
        if (messageWidth > 0)
        {
            GlobalPopUpWindows.instance.modalTwoOptionPopup.SetMessageWidth(messageWidth);
        }
    }

    public static void DisplayInternetLostTwoOptionModal(Action tryAgainAction = null, Action cancelAction = null)
    {
        genericErrorTwoOptionModal("Unable to connect to the server.  Please check your internet connection or firewall settings and try again.", tryAgainAction, cancelAction, 900f);
    }

    public static void DisplayPlayfabServiceUnavailableErrorTwoOptionModal(Action tryAgainAction = null, Action cancelAction = null)
    {
        genericErrorTwoOptionModal("Our apologies, the server is unavailable. Please try again.", tryAgainAction, cancelAction, 786);
    }

    public static void DisplayPlayfabGenericErrorTwoOptionModal(Action tryAgainAction = null, Action cancelAction = null)
    {
        genericErrorTwoOptionModal("Our apologies, we are currently experiencing technical difficulties. Please try again later.", tryAgainAction, cancelAction, 786);
    }
}
