/*
 * Collects popup requests as deferred actions in a static queue instead of showing them right
 * away. Each method wraps a reset, configure and open sequence for the one-button or two-button
 * global window in a closure and enqueues it. Nothing in this class dequeues the actions. They
 * read GlobalPopUpWindows.instance only when some other code invokes them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GlobalPopupMessageQueue : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by all instances and scenes and holds entries until something
    /// dequeues them.
    /// </summary>
    public static Queue<Action> messageQueue = new Queue<Action>();

    public static void ModalPopUpMessage(string messageText, string buttonText, Action buttonAction = null)
    {
        messageQueue.Enqueue(delegate
        {
            // Reset runs first so that text, width and actions from an earlier popup do not carry
            // over. Every setting is applied before Open.
            GlobalPopUpWindows.instance.modalPopup.Reset()
                .SetButtonAction(() =>
                {
                    buttonAction?.Invoke();
                })
                .SetButtonText(buttonText)
                .SetMessage(messageText)
                .Open();
        });
    }

    public static void ModalTwoOptionPopUpMessage(string messageText, string leftButtonText, string rightButtonText, Action leftButtonAction = null, Action rightButtonAction = null)
    {
        messageQueue.Enqueue(delegate
        {
            GlobalPopUpWindows.instance.modalTwoOptionPopup.Reset()
               .SetLeftButtonAction(() =>
               {
                   leftButtonAction?.Invoke();
               })
               .SetLeftButtonText(leftButtonText)
               .SetRightButtonAction(() =>
               {
                   rightButtonAction?.Invoke();
               })
               .SetRightButtonText(rightButtonText)
               .SetMessage(messageText)
               .Open();
        });
    }
}
