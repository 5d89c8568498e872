/*
 * Runs one store purchase at a time: purchaseLock is raised before the request and lowered in both
 * the success callback and the failure callback. On success, the catalog is updated with the
 * purchased items against the user inventory, and then the caller's success action runs. Errors
 * are passed on with the OpenModal response type.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.Events;

public class DecorationContextMenuPurchaseHandler : MonoBehaviour
{
    public bool purchaseLock = false;

    public void PurchaseItem(StoreItem storeItem, Catalog catalog, UnityAction successfullyPurchasedAction, UnityAction purchasedFailedAction)
    {
        if (purchaseLock)
        {
            Debug.LogWarning("Purchase locked!");
            return;
        }

        purchaseLock = true;
        PlayfabUtils.PurchaseStoreItem(storeItem, catalog.storeId,
            delegate (PurchaseItemResult result)
            {
                purchaseLock = false;
                catalog.UpdateCatalogWithPurchasedItems(result.Items, SaveData.userInventory);
                successfullyPurchasedAction?.Invoke();
            },
            //Handle purchase failure
            delegate (PlayFabError error)
            {
                purchaseLock = false;
                purchasedFailedAction?.Invoke();
            },
        PlayfabUtils.PlayfabErrorResponseType.OpenModal);
    }
}
