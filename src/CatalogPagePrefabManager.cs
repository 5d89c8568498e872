using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds multiple prefabs for catelog pages, which can be identified by an enum to retrieve holder-specified prefabs.
/// </summary>
public class CatalogPagePrefabManager : MonoBehaviour
{
    /// <summary>
    /// A list of pages that this manager can return.
    /// </summary>
    public List<PagePrefab> pagePrefabs;

    /// <summary>
    /// Gets the desired page prefab.
    /// </summary>
    public CatalogPage GetPagePrefab(CatalogPagePrefabID type)
    {
        // The first entry with a matching type wins.
        foreach (var page in pagePrefabs)
        {
            if (page.pageType == type)
            {
                return page.pagePrefab;
            }
        }

        // Throws if no entry has the type. Layout parsing in the catalog catches this and falls
        // back to the default item page.
        throw new Exception(string.Format("Layout type \"{0}\" not found in list.", type));
    }
}

/// <summary>
/// An association between an enum and a catalog page prefab.
/// </summary>
[System.Serializable]
public class PagePrefab
{
    public CatalogPagePrefabID pageType;
    public CatalogPage pagePrefab;
}
