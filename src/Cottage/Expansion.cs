namespace Cottage
{
    /// <summary>
    /// The portal's expansions. Serialized on the purchase modals, so the order must stay.
    /// </summary>
    public enum Expansion
    {
        Cottage,
        Garden,
        Kitchen
    }
}
