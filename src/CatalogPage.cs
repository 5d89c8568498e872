using TMPro;
using UnityEngine;

/// <summary>
/// Base class for the pages in the catalog book.
/// </summary>
public class CatalogPage : MonoBehaviour
{
    /// <summary>
    /// The reference to the rect transform for this catalog page.
    /// </summary>
    public RectTransform rectTransform;
}
