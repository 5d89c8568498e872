/*
 * Modal that runs a confirm or decline callback chosen through SetupModal, then hides itself.
 */
using UnityEngine;

public delegate void myConfirmModalFunc();

public class ConfirmModal : BasicModal
{
    private myConfirmModalFunc confirm, decline;

    /// <summary>
    /// Must be called before either button handler runs, because the handlers invoke the delegates
    /// without a null check.
    /// </summary>
    public void SetupModal(myConfirmModalFunc onConfirm, myConfirmModalFunc onDecline)
    {
        confirm = onConfirm;
        decline = onDecline;
    }

    public void onConfirm()
    {
        confirm();
        hideModal();
    }

    public void onDecline()
    {
        decline();
        hideModal();
    }
}
