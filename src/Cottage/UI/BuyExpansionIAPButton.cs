/*
 * Points a shop item at the store product that matches a currency, then asks the item to redraw
 * for that product.
 */
namespace Cottage.UI
{
    using SIS;
    using UnityEngine;

    public class BuyExpansionIAPButton : MonoBehaviour
    {
        /// <summary>
        /// This is the shop item whose productID is rewritten; the five ids below are set in the
        /// inspector.
        /// </summary>
        [SerializeField]
        ShopItem2D shopItem;
        [SerializeField]
        string generalProductID;
        [SerializeField]
        string eurProductID;
        [SerializeField]
        string audProductID;
        [SerializeField]
        string gbpProductID;
        [SerializeField]
        string cadProductID; 

        public void SetButtonBasedOnIso(CurrencyISO isoCode)
        {
            Debug.Log("Setting expansion IAP button based on code: " + isoCode);
            // USD and any value without its own case use the general product; for example,
            // CurrencyISO.EUR selects eurProductID.
            switch (isoCode)
            {
                case CurrencyISO.USD:
                    shopItem.productID = generalProductID;
                    break;

                case CurrencyISO.GBP:
                    shopItem.productID = gbpProductID;
                    break;

                case CurrencyISO.EUR:
                    shopItem.productID = eurProductID;
                    break;

                case CurrencyISO.CAD:
                    shopItem.productID = cadProductID;
                    break;

                case CurrencyISO.AUD:
                    shopItem.productID = audProductID;
                    break;

                default:
                    shopItem.productID = generalProductID; 
                    break;
            }

            // Refresh runs after the id changes so that the shop item shows the newly chosen
            // product.
            shopItem.Refresh();
        }
    }
}
