namespace Cottage.UI
{
    /// <summary>
    /// Store currencies that have their own expansion product; any other maps to USD.
    /// </summary>
    public enum CurrencyISO
    {
        USD,
        GBP,
        EUR,
        CAD,
        AUD
    }
}
