/// <summary>
/// Kinds of catalog page. Store custom data names the item-page layouts by these names; the values
/// are serialized in PagePrefab, so the order must stay.
/// </summary>
public enum CatalogPagePrefabID
{
    TableOfContentsStart,
    TableOfContentsContinue,
    Section,
    OneItemPage,
    TwoItemPage,
    FourItemPage
}
