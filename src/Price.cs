using System;

/// <summary>
/// What an item costs: value coins, or value ads watched.
/// </summary>
[Serializable]
public class Price
{
    public int value;
    public PriceType type;
}
