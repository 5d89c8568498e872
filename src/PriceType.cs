/// <summary>
/// Whether a Price's value counts coins or watched ads.
/// </summary>
public enum PriceType
{
    Coins,
    Ads
}
