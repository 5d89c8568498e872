using System;

/// <summary>
/// One wishlisted item; the field name is the JSON key in the stored wishlist.
/// </summary>
[Serializable]
public class WishlistEntry {
    public string itemID;
}
