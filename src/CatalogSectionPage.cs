/*
 * A catalog page with a section title and an identifier, both set through setters that return the
 * page so calls can be chained.
 */
using UnityEngine;
using TMPro;

public class CatalogSectionPage : CatalogPage
{
    public TextMeshProUGUI title;

    public string sectionID;

    public CatalogSectionPage SetTitle(string text)
    {
        title.text = text;
        // Resizes the title rect to the new text's preferred size.
        title.rectTransform.sizeDelta = title.GetPreferredValues();
        return this;
    }

    public CatalogSectionPage SetSectionID(string ID)
    {
        sectionID = ID;
        return this;
    }
}
