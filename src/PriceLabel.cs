/*
 * Shows how much of an item's price remains and the icon for its currency, refreshing whenever
 * user progress changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class PriceLabel : MonoBehaviour
{
    [SerializeField]
    private Text priceText;
    [SerializeField]
    private GameObject coinIcon;
    [SerializeField]
    private GameObject adsIcon;

    private string Item { get; set; }
    private Price Price { get; set; }

    public void SetPrice(string item, Price price)
    {
        Item = item;
        Price = price;
        UpdatePrice();
    }

    private void UpdatePrice()
    {
        // For a price of 100 with 30 already paid toward the item, the label reads 70.
        priceText.text = (Price.value - UserProgress.Current.GetItemPurchaseProgress(Item)).ToString();
        // A price type other than Coins or Ads hides both icons.
        coinIcon.SetActive(Price.type == PriceType.Coins);
        adsIcon.SetActive(Price.type == PriceType.Ads);
    }

    private void Awake()
    {
        UserProgress.Current.ProgressUpdate += UpdatePrice;
    }

    private void OnDestroy()
    {
        UserProgress.Current.ProgressUpdate -= UpdatePrice;
    }
}
