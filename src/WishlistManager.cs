using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// For wishlisting and unwishlisting items.
/// Also for acting as a cache for all wishlisting stats.
/// </summary>
/// <remarks>
/// Note that this cache only records whether an item is in the wishlist or not.
/// It does not store any information on the item itself or the context the item
/// is in. It's just for recording what items are wishlisted.
/// </remarks>
public static class WishlistManager {
    public static WishlistData wishlistData = new WishlistData();
    /// <summary>
    /// Set when local entries change; UpdateRemoteWishlist skips the upload while it is false.
    /// </summary>
    public static bool wishlistDirty = false;
    public const string PLAYFAB_WISHLIST_KEY = "Wishlist";

    /// <summary>
    /// Uploads the whole wishlist as JSON under PLAYFAB_WISHLIST_KEY. No success callback is
    /// passed, and errors open a modal.
    /// </summary>
    public static void UpdateRemoteWishlist() {
        if (!WishlistManager.wishlistDirty) {
            Debug.Log("No wishlist changes detected. Skipping remote wishlist update.");
            return;
        }

        string wishlistDataJSON = WishlistDataSerializer.Serialize(WishlistManager.wishlistData);

        // Update the DB
        PlayFab.ClientModels.UpdateUserDataRequest updateReq = new PlayFab.ClientModels.UpdateUserDataRequest{
            Data = new Dictionary<string, string>(){
                {WishlistManager.PLAYFAB_WISHLIST_KEY, wishlistDataJSON},
            }
        };
        PlayfabUtils.UpdateUserData(updateReq, null, null, PlayfabUtils.PlayfabErrorResponseType.OpenModal);
    }

    /// <summary>
    /// Add an item to the wishlist of its item class.
    /// If no wishlist exists yet for that item class, one is created.
    /// Items already in the wishlist are not added again.
    /// </summary>
    /// <param name="itemID">ID of item to wishlist. Used as a key to get item class.</param>
    public static void AddToWishlist(string itemID) {
        Dictionary<string, Wishlist> wishlistTable = WishlistManager.wishlistData.wishlistTable;
        // The catalog lookup throws for empty or unknown IDs before the table is touched.
        string itemClass = GetItemClassFromCatalog(itemID);
        
        Wishlist itemWishlist;
        if (!wishlistTable.TryGetValue(itemClass, out itemWishlist)) {
            // Create a wishlist for the class anyway
            itemWishlist = new Wishlist();
            wishlistTable.Add(itemClass, itemWishlist);
        }

        // Duplicates are logged and rejected, and the dirty flag stays unchanged.
        if (itemWishlist.entries.FindIndex(x => x.itemID == itemID) < 0) {
            // Only wishlist if the item isn't already in the wishlist for its itemClass
            itemWishlist.entries.Add(new WishlistEntry{itemID = itemID});
            WishlistManager.wishlistDirty = true;
        } else {
            Debug.LogWarning($"Cannot add \"{itemID}\" to wishlist. Item already exists in wishlist");
        }
    }

    public static void RemoveFromWishlist(string itemID) {
        // Get item class from item catalog
        string itemClass = GetItemClassFromCatalog(itemID);

        // Get Wishlist for item class
        Dictionary<string, Wishlist> wishlistTable = WishlistManager.wishlistData.wishlistTable;
        Wishlist itemWishlist;
        if (!wishlistTable.TryGetValue(itemClass, out itemWishlist)) {
            // If wishlist doesn't exist, then log a warning and do nothing
            Debug.LogWarning($"Cannot remove \"{itemID}\" from wishlist. The wishlist for item class \"{itemClass}\" does not exist.");
            return;
        }

        int prevWishlistSize = itemWishlist.entries.Count;
        itemWishlist.entries.RemoveAll(x => x.itemID == itemID);
        // Marks dirty only when something was removed; |= keeps any earlier pending change.
        WishlistManager.wishlistDirty |= (itemWishlist.entries.Count - prevWishlistSize) != 0;

        // Remove wishlist if it is empty
        if (itemWishlist.entries.Count == 0) {
            // Empty wishlists are dropped, so a class present in the table always has at least one
            // entry.
            wishlistTable.Remove(itemClass);
        }
    }

    /// <summary>
    /// Whether itemID is wishlisted or not
    /// </summary>
    /// <param name="itemID">itemID to query with</param>
    /// <returns>boolean indicating if itemID is wishlisted or not</returns>
    public static bool ContainsItem(string itemID) {
        // Get item class from the item catalog
        string itemClass = GetItemClassFromCatalog(itemID);
        
        // An ID missing from the catalog throws in GetItemClassFromCatalog instead of returning
        // false.
        Wishlist itemWishlist;
        if (!wishlistData.wishlistTable.TryGetValue(itemClass, out itemWishlist)) {
            // If wishlist for itemClass doesn't exist, then the item doesn't exist
            return false;
        }

        return itemWishlist.entries.FindIndex(x => x.itemID == itemID) >= 0;
    }

    public static void ClearAlreadyOwnedItems() {
        // IDs are collected first because RemoveFromWishlist changes the entry lists and the table
        // that are being enumerated here.
        List<string> itemIDsToRemoveList = new List<string>();
        foreach(var wishlist in wishlistData.wishlistTable.Values) {
            foreach(var wishlistedItem in wishlist.entries) {
                // Find which itemIDs to remove
                ItemInstance ownedItem = SaveData.userInventory.Find(x => x.ItemId == wishlistedItem.itemID);
                if(ownedItem != null) {
                    itemIDsToRemoveList.Add(wishlistedItem.itemID);
                }
            }
        }

        foreach(var itemIDToRemove in itemIDsToRemoveList) {
            Debug.LogWarning($"Removing owned item \"{itemIDToRemove}\" from wishlist");
            RemoveFromWishlist(itemIDToRemove);
        }
    }

    /// <summary>
    /// Every lookup goes through here. It throws for null or empty IDs and for IDs not in
    /// CottageData.itemCatalog.
    /// </summary>
    static string GetItemClassFromCatalog(string itemID) {
        if(String.IsNullOrEmpty(itemID)) {
            throw new ArgumentNullException("itemID", "Cannot find item class. Item ID is null/empty.");
        }

        if(!CottageData.itemCatalog.ContainsKey(itemID)) {
            throw new Exception("Item ID not found in catalog.");
        }

        return CottageData.itemCatalog[itemID].ItemClass;
    }

    public static Wishlist GetWishlistForItemClass(string itemClass) {
        Wishlist wishlist;
        if(WishlistManager.wishlistData.wishlistTable.TryGetValue(itemClass, out wishlist)) {
            return wishlist;
        }

        // Null also means no item of this class is wishlisted, since empty wishlists are removed.
        return null;
    }
}

/// <summary>
/// Primary layer for the Wishlist Manager cache: maps each item class to its wishlist.
/// </summary>
[Serializable]
public class WishlistData {
    public Dictionary<string, Wishlist> wishlistTable = new Dictionary<string, Wishlist>();
}

/// <summary>
/// For serializing the Wishlist Manager Cache to the PlayFab database
/// </summary>
[Serializable]
public class WishlistDataSerializer {
    /// Dictionaries cannot be serialized to JSON by Unity without a custom solution.
    /// This is why we use a container to store two structures here.
    public List<string> keys = new List<string>();
    /// <summary>
    /// keys[i] pairs with values[i], so both lists must keep the same order and length.
    /// </summary>
    public List<Wishlist> values = new List<Wishlist>();

    public static string Serialize(WishlistData wishlistData) {
        WishlistDataSerializer container = new WishlistDataSerializer();
        foreach(var key in wishlistData.wishlistTable.Keys) {
            container.keys.Add(key);
            container.values.Add(wishlistData.wishlistTable[key]);
        }

        return JsonUtility.ToJson(container);
    }

    public static WishlistData Deserialize(string wishlistDataJSON) {
        WishlistDataSerializer container = JsonUtility.FromJson<WishlistDataSerializer>(wishlistDataJSON);
        // When parsing yields no container, an empty wishlist is returned.
        if(container == null) {
            return new WishlistData();
        }

        WishlistData wishlistData = new WishlistData();

        for(int i = 0; i < container.keys.Count; i++) {
            // Add throws on a repeated key, so the stored JSON must hold each item class once.
            wishlistData.wishlistTable.Add(container.keys[i], container.values[i]);
        }

        return wishlistData;
    }
}

[Serializable]
public class Wishlist {
    public List<WishlistEntry> entries = new List<WishlistEntry>();
}
