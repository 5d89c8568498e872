using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Represents an item display which will appear on a text page in the catalog.
/// </summary>
public class CatalogItemDisplay : MonoBehaviour
{
    /// <summary>
    /// The reference to the rect transform for this catalog item.
    /// </summary>
    public RectTransform rectTransform;

    /// <summary>
    /// The category (item class) title displayed on the catalog item page.
    /// </summary>
    public TextMeshProUGUI categoryTitle;

    /// <summary>
    /// The item title displayed on the catalog item page.
    /// </summary>
    public TextMeshProUGUI itemTitle;

    /// <summary>
    /// The item description displayed on the catalog item page.
    /// </summary>
    public TextMeshProUGUI itemDescription;

    /// <summary>
    /// The price of this catalog item.
    /// </summary>
    public TextMeshProUGUI itemPrice;

    /// <summary>
    /// The button to buy this catalog item.
    /// </summary>
    public Button buyButton;

    /// <summary>
    /// The button to add this item to the wishlist.
    /// </summary>
    public Button wishlistButton;

    /// <summary>
    /// The sprite for the button to add this item to the wishlist.
    /// </summary>
    public Image wishlistButtonSprite;

    /// <summary>
    /// The item thumbnail for this catalog item.
    /// </summary>
    public Image itemThumbnail;

    /// <summary>
    /// The currency icon, indicating which currency the player can use to purchase the catalog item.
    /// </summary>
    public Image currencyIcon;

    /// <summary>
    /// The reference to the item ID that this catalog item points to.
    /// </summary>
    [HideInInspector]
    public string associatedItemID = string.Empty;

    /// <summary>
    /// Associates this catalog item slot to a specified store item ID.
    /// </summary>
    public CatalogItemDisplay SetAssociatedItemID(string itemID)
    {
        this.associatedItemID = itemID;
        return this;
    }

    /// <summary>
    /// Clears the store item ID that this catalog item points to.
    /// </summary>
    public CatalogItemDisplay ClearAssociatedItemID()
    {
        this.associatedItemID = string.Empty;
        return this;
    }

    /// <summary>
    /// Sets the category title for this catalog item.
    /// </summary>
    public CatalogItemDisplay SetCategoryTitle(string text)
    {
        categoryTitle.text = text;
        return this;
    }

    /// <summary>
    /// Sets the item title for this catalog item.
    /// </summary>
    public CatalogItemDisplay SetTitle(string text)
    {
        itemTitle.text = text;
        return this;
    }

    /// <summary>
    /// Sets the description for this catalog item.
    /// </summary>
    public CatalogItemDisplay SetDescription(string text)
    {
        itemDescription.text = text;
        return this;
    }

    /// <summary>
    /// Sets the price for this catalog item.
    /// </summary>
    public CatalogItemDisplay SetPriceText(string text)
    {
        itemPrice.text = text;
        return this;
    }

    /// <summary>
    /// Sets the thumbnail sprite for this catalog item.
    /// </summary>
    public CatalogItemDisplay SetThumbnail(Sprite sprite)
    {
        itemThumbnail.sprite = sprite;
        return this;
    }

    /// <summary>
    /// Sets the sprite for the buy button for this catalog item.
    /// </summary>
    public CatalogItemDisplay SetBuyButtonSprite(Sprite sprite)
    {
        // The sprite is applied only when the button carries an Image. Otherwise this does
        // nothing.
        var buyButtonImage = buyButton.GetComponent<Image>();
        if (buyButtonImage != null)
        {
            buyButtonImage.sprite = sprite;
        }

        return this;
    }

    /// <summary>
    /// Sets whether or not the buy button will appear active for this catalog item.
    /// </summary>
    public CatalogItemDisplay SetBuyButtonActive(bool active)
    {
        buyButton.gameObject.SetActive(active);
        return this;
    }

    /// <summary>
    /// Sets the sprite for the wishlist button for this catalog item.
    /// </summary>
    public CatalogItemDisplay SetWishlistButtonSprite(Sprite sprite)
    {
        // A dedicated Image is preferred. If none is set, the button's own Image is used.
        if (wishlistButtonSprite != null)
        {
            wishlistButtonSprite.sprite = sprite;
        }
        else
        {
            var wishlistButtonImage = wishlistButton.GetComponent<Image>();
            if (wishlistButtonImage != null)
            {
                wishlistButtonImage.sprite = sprite;
            }
        }

        return this;
    }

    /// <summary>
    /// Sets the action that will be called when the buy button is pressed.
    /// </summary>
    public CatalogItemDisplay SetBuyButtonAction(UnityAction action)
    {
        // Existing listeners are cleared first, so reassigning replaces the action instead of
        // stacking it. Passing null leaves the button with no action.
        buyButton.onClick.RemoveAllListeners();
        if (action != null)
        {
            buyButton.onClick.AddListener(action);
        }

        return this;
    }

    /// <summary>
    /// Sets the action that will be called when the wishlist button is pressed.
    /// </summary>
    public CatalogItemDisplay SetWishlistButtonAction(UnityAction action)
    {
        // Same replace semantics as the buy button. Passing null clears all actions.
        wishlistButton.onClick.RemoveAllListeners();
        if (action != null)
        {
            wishlistButton.onClick.AddListener(action);
        }

        return this;
    }

    /// <summary>
    /// Sets whether or not the wishlist button will appear active.
    /// </summary>
    public CatalogItemDisplay SetWishlistButtonActive(bool active)
    {
        wishlistButton.gameObject.SetActive(active);
        return this;
    }
}
