/*
 * Shows or hides a purchase dialog by toggling its parent object, and holds the item and callbacks
 * that go with it. The setters return the same instance, so a caller can chain the title, item,
 * post-purchase action and decline action before calling Open.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using PlayFab.ClientModels;
using UnityEngine.Events;


/// <summary>
/// Custom purchase modal attached to Decoration Context Menu
/// </summary>
public class DecorationContextMenuPurchaseModal : MonoBehaviour
{
    public GameObject parent;
    public TextMeshProUGUI title;
    public Button acceptButton, declineButton;
    public TextMeshProUGUI acceptButtonText, declineButtonText;

    public UnityAction successfullyPurchasedAction;
    public UnityAction declineAction;

    /// <summary>
    /// Set only through SetCatalogItemToPurchase.
    /// </summary>
    private CatalogItem itemToPurchase;

    public void Open()
    {
        parent.SetActive(true);
    }

    public void Close()
    {
        parent.SetActive(false);
    }

    public void AcceptPurchase()
    {
        CatalogItem item = itemToPurchase;
    }

    public void DeclinePurchase()
    {
        // The decline callback, if there is one, runs before the dialog is hidden, so it sees the
        // dialog still open.
        declineAction?.Invoke();
        Close();
    }

    public DecorationContextMenuPurchaseModal SetTitle(string text) 
    {
        title.text = text;
        return this;
    }

    public DecorationContextMenuPurchaseModal SetCatalogItemToPurchase(CatalogItem item)
    {
        itemToPurchase = item;
        return this;
    }

    public DecorationContextMenuPurchaseModal SetPostPurchaseAction(UnityAction action) 
    {
        successfullyPurchasedAction = action;
        return this;
    }

    public DecorationContextMenuPurchaseModal SetDeclineAction(UnityAction action)
    {
        declineAction = action;
        return this;
    }
}
