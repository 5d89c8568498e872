namespace Cottage.UI
{
    /// <summary>
    /// A modal of the expansion purchase flow, found on the flow's GameObject by IAP.
    /// </summary>
    public interface IPurchaseExpansionModal
    {
        void ShowModal();
    }
}
