/*
 * A catalog page that holds an array of item display slots.
 */
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

public class CatalogItemPage : CatalogPage
{
    public CatalogItemDisplay[] itemDisplays;
}
