using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store half of the catalog: takes the store the catalog shows and picks hinted page layouts.
/// </summary>
public partial class Catalog
{
    /// <summary>
    /// The store's marketing metadata, when set, is the JSON of StoreCustomData.
    /// </summary>
    private void OnGetStoreItemsSuccess(GetStoreItemsResult result)
    {
        loadingStoreItems = false;
        storeItems = result.Store;
        storeDescription = result.MarketingData?.Description ?? "";
        storeCustomData = result.MarketingData?.Metadata == null ? null : JsonUtility.FromJson<StoreCustomData>(result.MarketingData.Metadata.ToString());
        BuildStorePages();
    }

    /// <summary>
    /// The item page asked for by the layoutHint in the item's custom data, or null when the item
    /// has no hint or the hint names no item page.
    /// </summary>
    private CatalogItemPage SelectHintedPagePrefab(List<StoreItem> itemsInClass, int itemIndex, CatalogItemPage current)
    {
        object customData = itemsInClass[itemIndex].CustomData;
        if (customData == null)
        {
            return null;
        }

        string layoutHint = JsonUtility.FromJson<StoreItemCustomData>(customData.ToString()).layoutHint;
        if (string.IsNullOrEmpty(layoutHint))
        {
            return null;
        }

        try
        {
            var pageID = (CatalogPagePrefabID)Enum.Parse(typeof(CatalogPagePrefabID), layoutHint);
            return pagePrefabManager.GetPagePrefab(pageID) as CatalogItemPage;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
