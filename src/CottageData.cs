using System.Collections.Generic;
using PlayFab.ClientModels;

public class CottageData
{
    public static Dictionary<string, string> titleData; //save local references about the current state of Cottages catalog and item data
    public static Dictionary<string, CatalogItem> itemCatalog;
    public static Dictionary<string, CatalogItem> decorations;
    /// <summary>
    /// Not constant; DebugManager overwrites this at runtime before refetching the catalog.
    /// </summary>
    public static string catalogVersion = "2.0.0"; //represents items in cottage-items playfab catalog
    public static string virtualCurrency = "CC";
    public static int cottageOnboardingCompletionStepNumber = 14; //1-14 //-1: new account, 0: starter room items given, 1-14: tutorial steps 4 - 17
    public static int gardenOnboardingCompletionStepNumber = 10; //1-10 //-1: new account, 0: starter seed packets, first can be planted
}
