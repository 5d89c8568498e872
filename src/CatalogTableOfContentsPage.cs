/*
 * A table-of-contents page with a description text and chapter buttons, each built from one prefab
 * under a shared parent.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

public class CatalogTableOfContentsPage : CatalogPage
{
    public TMP_Text description;

    public RectTransform buttonParent;
    public VerticalLayoutGroup buttonLayoutGroup;
    public CatalogChapterPanel chapterButtonPrefab;

    public CatalogTableOfContentsPage SetDescription(string text)
    {
        description.text = text;
        return this;
    }

    public CatalogChapterPanel AddChapterButton(string titleText, UnityAction action)
    {
        // Each call adds a new instance under the parent and keeps earlier ones. The instance is
        // returned so the caller can adjust it further.
        var chapter = Instantiate(chapterButtonPrefab, buttonParent);
        chapter.title.text = titleText;
        chapter.button.onClick.AddListener(action);

        return chapter;
    }
}
