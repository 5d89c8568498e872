// Stands in for the PlayFab client SDK's request and result models (PlayFab.ClientModels).
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest { public string CustomId; public bool? CreateAccount; }
    /// <summary>
    /// Holds only these fields; the SDK's LoginResult also carries EntityToken, LastLoginTime and
    /// further login data.
    /// </summary>
    public class LoginResult { public string PlayFabId; public string SessionTicket; public bool NewlyCreated; }

    public class PlayerProfileViewConstraints { public bool ShowDisplayName; public bool ShowCreated; public bool ShowAvatarUrl; }
    public class GetPlayerProfileRequest { public string PlayFabId; public PlayerProfileViewConstraints ProfileConstraints; }
    public class PlayerProfileModel { public string PlayerId; public string DisplayName; public DateTime? Created; public string AvatarUrl; }
    public class GetPlayerProfileResult { public PlayerProfileModel PlayerProfile; }

    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { public string DisplayName; }

    public class GetTitleDataRequest { public List<string> Keys; }
    public class GetTitleDataResult { public Dictionary<string, string> Data; }

    /// <summary>
    /// Lacks the Permission field that the SDK's UserDataRecord has.
    /// </summary>
    public class UserDataRecord { public string Value; public DateTime LastUpdated; }
    public class GetUserDataRequest { public List<string> Keys; public string PlayFabId; }
    public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
    public class UpdateUserDataRequest { public Dictionary<string, string> Data; public List<string> KeysToRemove; }
    public class UpdateUserDataResult { }

    /// <summary>
    /// Has only these fields; the SDK's ItemInstance also carries CustomData, RemainingUses,
    /// Expiration and more.
    /// </summary>
    public class ItemInstance
    {
        public string ItemId; public string ItemInstanceId; public string ItemClass; public string CatalogVersion;
        public string DisplayName; public string BundleParent; public DateTime? PurchaseDate;
    }
    public class GetUserInventoryRequest { }
    public class GetUserInventoryResult { public List<ItemInstance> Inventory; public Dictionary<string, int> VirtualCurrency; }

    public class CatalogItemBundleInfo { public List<string> BundledItems; }
    public class CatalogItemContainerInfo { public List<string> ItemContents; }
    /// <summary>
    /// Lacks fields of the SDK's CatalogItem such as IsStackable, IsTradable and Consumable.
    /// </summary>
    public class CatalogItem
    {
        public string ItemId; public string ItemClass; public string CatalogVersion; public string DisplayName;
        public string Description; public string ItemImageUrl; public string CustomData; public List<string> Tags;
        public Dictionary<string, uint> VirtualCurrencyPrices; public CatalogItemBundleInfo Bundle; public CatalogItemContainerInfo Container;
    }
    public class GetCatalogItemsRequest { public string CatalogVersion; }
    public class GetCatalogItemsResult { public List<CatalogItem> Catalog; }

    public class StoreItem { public string ItemId; public Dictionary<string, uint> VirtualCurrencyPrices; public object CustomData; }
    public class StoreMarketingModel { public string DisplayName; public string Description; public object Metadata; }
    public class GetStoreItemsRequest { public string CatalogVersion; public string StoreId; }
    public class GetStoreItemsResult { public string StoreId; public string CatalogVersion; public List<StoreItem> Store; public StoreMarketingModel MarketingData; }

    public class PurchaseItemRequest { public string CatalogVersion; public string ItemId; public int Price; public string StoreId; public string VirtualCurrency; }
    public class PurchaseItemResult { public List<ItemInstance> Items; }

    public class ExecuteCloudScriptRequest { public string FunctionName; public object FunctionParameter; public bool? GeneratePlayStreamEvent; }
    public class ScriptExecutionError { public string Error; public string Message; public string StackTrace; }
    public class LogStatement { public string Level; public string Message; public object Data; }
    public class ExecuteCloudScriptResult { public string FunctionName; public object FunctionResult; public ScriptExecutionError Error; public List<LogStatement> Logs; }

    public class WriteClientPlayerEventRequest { public string EventName; public Dictionary<string, object> Body; public DateTime? Timestamp; }
    public class WriteEventResponse { public string EventId; }

    public class StatisticValue { public string StatisticName; public int Value; public uint Version; }
    public class GetPlayerStatisticsRequest { public List<string> StatisticNames; }
    public class GetPlayerStatisticsResult { public List<StatisticValue> Statistics; }

    public class TitleNewsItem { public string NewsId; public string Title; public string Body; public DateTime Timestamp; }
    public class GetTitleNewsRequest { public int? Count; }
    public class GetTitleNewsResult { public List<TitleNewsItem> News; }
}
