/*
 * Inspector references the catalog uses for its book, cover, page slots and navigation buttons,
 * plus the sprites for the buy, owned and wishlist buttons.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Container for UI elementas required by the catalog UI.
/// </summary>
public class CatalogUIElements : MonoBehaviour
{
    public GameObject catalogBookGameObject;
    public GameObject cancelPanel;
    public Image catalogCoverPage;
    /// <summary>
    /// New pages are parented here first, and even-index pages are shown here.
    /// </summary>
    public RectTransform leftPagePosition;
    public RectTransform rightPagePosition;
    public Button prevButton;
    public Button nextButton;
    public Button closeButton;

    public Sprite buyItemButtonSprite;
    public Sprite ownItemButtonSprite;
    public Sprite AddToWishlistButtonSprite;
    public Sprite RemoveFromWishlistButtonSprite;
}
