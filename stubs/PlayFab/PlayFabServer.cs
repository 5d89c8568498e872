// Stands in for the PlayFab title the game talks to: one title loaded from title.json, players kept in
// memory by CustomId, and the cloud script functions the game calls (paying the title data's reward amounts).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
    public class PlayFabPlayer
    {
        public string CustomId, PlayFabId, DisplayName;
        public DateTime Created = DateTime.UtcNow;
        public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
        public List<ItemInstance> Inventory = new List<ItemInstance>();
        public Dictionary<string, string> Data = new Dictionary<string, string>();
        public Dictionary<string, string> ReadOnlyData = new Dictionary<string, string>();
        public Dictionary<string, int> Statistics = new Dictionary<string, int>();
        public List<WriteClientPlayerEventRequest> Events = new List<WriteClientPlayerEventRequest>();
    }

    public static class PlayFabServer
    {
        class Title
        {
            public string CatalogVersion;
            public List<CatalogItem> Catalog;
            public Dictionary<string, GetStoreItemsResult> Stores;
            public Dictionary<string, string> TitleData;
            public List<TitleNewsItem> News;
            public Dictionary<string, int> InitialCurrency;
        }

        public class Failure : Exception
        {
            public PlayFabError Error;
            public Failure(PlayFabErrorCode code, string message) : base(message) =>
                Error = new PlayFabError { HttpCode = 400, HttpStatus = "BadRequest", Error = code, ErrorMessage = message };
        }

        static Title title;
        static readonly ConcurrentDictionary<string, PlayFabPlayer> players = new ConcurrentDictionary<string, PlayFabPlayer>();
        static PlayFabPlayer session;

        public static PlayFabPlayer Player(string customId) => players.TryGetValue(customId, out var p) ? p : null;

        // The card service's side, when it runs in this process: a member's custom id reaches the player of the
        // session ticket it was given, else the player it has, else a new one.
        public static PlayFabPlayer LinkCustomId(string customId, string sessionTicket = null) =>
            players[customId] = players.Values.FirstOrDefault(x => sessionTicket?.StartsWith(x.PlayFabId + "-") == true) ?? Player(customId)
                ?? Start(new PlayFabPlayer { CustomId = customId, PlayFabId = Guid.NewGuid().ToString("N")[..16].ToUpper() });

        public static void Reset()
        {
            players.Clear();
            session = null;
            title = null;
        }

        static Title T => title ??= JsonConvert.DeserializeObject<Title>(new StreamReader(
            typeof(PlayFabServer).Assembly.GetManifestResourceStream("PlayFab.title.json")).ReadToEnd());

        static PlayFabPlayer Me => session ?? throw new Failure(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");

        internal static LoginResult Login(LoginWithCustomIDRequest r)
        {
            var created = false;
            if (!players.TryGetValue(r.CustomId ?? "", out var p))
            {
                if (r.CreateAccount != true) throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found");
                p = LinkCustomId(r.CustomId);
                created = true;
            }
            session = p;
            return new LoginResult { PlayFabId = p.PlayFabId, SessionTicket = p.PlayFabId + "-" + Guid.NewGuid().ToString("N"), NewlyCreated = created };
        }

        static PlayFabPlayer Start(PlayFabPlayer p)
        {
            p.VirtualCurrency = new Dictionary<string, int>(T.InitialCurrency);
            p.Inventory.Clear(); p.Data.Clear(); p.ReadOnlyData.Clear(); p.Statistics.Clear();
            return p;
        }

        internal static GetPlayerProfileResult GetPlayerProfile(GetPlayerProfileRequest r)
        {
            var p = players.Values.FirstOrDefault(x => x.PlayFabId == (r.PlayFabId ?? Me.PlayFabId)) ?? throw new Failure(PlayFabErrorCode.AccountNotFound, "Player not found");
            var show = r.ProfileConstraints ?? new PlayerProfileViewConstraints { ShowDisplayName = true };
            return new GetPlayerProfileResult { PlayerProfile = new PlayerProfileModel {
                PlayerId = p.PlayFabId, DisplayName = show.ShowDisplayName ? p.DisplayName : null, Created = show.ShowCreated ? p.Created : null } };
        }

        internal static UpdateUserTitleDisplayNameResult UpdateDisplayName(UpdateUserTitleDisplayNameRequest r)
        {
            Me.DisplayName = r.DisplayName;
            return new UpdateUserTitleDisplayNameResult { DisplayName = r.DisplayName };
        }

        internal static GetTitleDataResult GetTitleData(GetTitleDataRequest r)
        {
            _ = Me;
            return new GetTitleDataResult { Data = T.TitleData.Where(kv => r.Keys == null || r.Keys.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value) };
        }

        internal static GetUserDataResult GetUserData(GetUserDataRequest r, bool readOnly)
        {
            var data = readOnly ? Me.ReadOnlyData : Me.Data;
            // LastUpdated is stamped with the time of this read, unlike PlayFab, which reports
            // when each record was last written.
            return new GetUserDataResult { Data = data.Where(kv => r.Keys == null || r.Keys.Contains(kv.Key))
                .ToDictionary(kv => kv.Key, kv => new UserDataRecord { Value = kv.Value, LastUpdated = DateTime.UtcNow }) };
        }

        internal static UpdateUserDataResult UpdateUserData(UpdateUserDataRequest r)
        {
            foreach (var kv in r.Data ?? new Dictionary<string, string>())
                if (kv.Value == null) Me.Data.Remove(kv.Key); else Me.Data[kv.Key] = kv.Value;
            foreach (var key in r.KeysToRemove ?? new List<string>()) Me.Data.Remove(key);
            return new UpdateUserDataResult();
        }

        internal static GetUserInventoryResult GetUserInventory() =>
            new GetUserInventoryResult { Inventory = Me.Inventory, VirtualCurrency = Me.VirtualCurrency };

        internal static GetCatalogItemsResult GetCatalogItems(GetCatalogItemsRequest r)
        {
            _ = Me;
            return new GetCatalogItemsResult { Catalog = (r.CatalogVersion ?? T.CatalogVersion) == T.CatalogVersion ? T.Catalog : new List<CatalogItem>() };
        }

        internal static GetStoreItemsResult GetStoreItems(GetStoreItemsRequest r)
        {
            _ = Me;
            if (r.CatalogVersion != T.CatalogVersion || !T.Stores.TryGetValue(r.StoreId ?? "", out var store))
                throw new Failure(PlayFabErrorCode.ItemNotFound, "Store not found");
            return new GetStoreItemsResult { StoreId = r.StoreId, CatalogVersion = T.CatalogVersion, Store = store.Store, MarketingData = store.MarketingData };
        }

        internal static PurchaseItemResult PurchaseItem(PurchaseItemRequest r)
        {
            var item = T.Catalog.FirstOrDefault(i => i.ItemId == r.ItemId && r.CatalogVersion == T.CatalogVersion);
            var prices = r.StoreId == null ? item?.VirtualCurrencyPrices
                : T.Stores.GetValueOrDefault(r.StoreId)?.Store.FirstOrDefault(s => s.ItemId == r.ItemId)?.VirtualCurrencyPrices;
            if (item == null || prices == null) throw new Failure(PlayFabErrorCode.ItemNotFound, "Item not found");
            if (r.VirtualCurrency == null || !prices.TryGetValue(r.VirtualCurrency, out var price) || price != r.Price)
                throw new Failure(PlayFabErrorCode.WrongPrice, "Wrong price or currency");
            if (Me.VirtualCurrency.GetValueOrDefault(r.VirtualCurrency) < price) throw new Failure(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
            Me.VirtualCurrency[r.VirtualCurrency] -= (int)price;
            return new PurchaseItemResult { Items = Grant(Me, item) };
        }

        // A bundle gives the items it holds; any other item gives itself.
        static List<ItemInstance> Grant(PlayFabPlayer p, CatalogItem item)
        {
            var items = item.Bundle?.BundledItems.Select(id => T.Catalog.First(i => i.ItemId == id)).ToList() ?? new List<CatalogItem> { item };
            var given = items.Select(i => new ItemInstance { ItemId = i.ItemId, ItemClass = i.ItemClass, CatalogVersion = T.CatalogVersion,
                DisplayName = i.DisplayName, ItemInstanceId = Guid.NewGuid().ToString("N")[..16].ToUpper(), PurchaseDate = DateTime.UtcNow,
                BundleParent = item.Bundle != null ? item.ItemId : null }).ToList();
            p.Inventory.AddRange(given);
            return given;
        }

        internal static WriteEventResponse WritePlayerEvent(WriteClientPlayerEventRequest r)
        {
            Me.Events.Add(r);
            return new WriteEventResponse { EventId = Guid.NewGuid().ToString("N") };
        }

        internal static GetPlayerStatisticsResult GetPlayerStatistics(GetPlayerStatisticsRequest r) =>
            new GetPlayerStatisticsResult { Statistics = Me.Statistics.Where(kv => r.StatisticNames == null || r.StatisticNames.Contains(kv.Key))
                .Select(kv => new StatisticValue { StatisticName = kv.Key, Value = kv.Value }).ToList() };

        internal static GetTitleNewsResult GetTitleNews(GetTitleNewsRequest r)
        {
            _ = Me;
            return new GetTitleNewsResult { News = T.News.OrderByDescending(n => n.Timestamp).Take(r.Count ?? 10).ToList() };
        }

        internal static ExecuteCloudScriptResult ExecuteCloudScript(ExecuteCloudScriptRequest r)
        {
            var p = Me;
            var args = r.FunctionParameter == null ? new JObject() : JObject.FromObject(r.FunctionParameter);
            var result = new ExecuteCloudScriptResult { FunctionName = r.FunctionName, Logs = new List<LogStatement>() };
            try { result.FunctionResult = Cloud(p, r.FunctionName, args); }
            catch (Failure f) { result.Error = new ScriptExecutionError { Error = "JavascriptException", Message = f.Message }; return result; }
            if (result.FunctionResult == null)
                result.Error = new ScriptExecutionError { Error = "CloudScriptNotFound", Message = "No function named " + r.FunctionName + " was found to execute" };
            return result;
        }

        // Stores what each function is given where its name says, and answers from the player's state.
        static JObject Cloud(PlayFabPlayer p, string name, JObject a)
        {
            switch (name)
            {
                case "setEquippedDecorationsData":
                    p.ReadOnlyData["EquippedDecorations"] = (string)a["equippedDecorations"];
                    return new JObject();
                case "setFirstRunFlag":
                    var flags = JObject.Parse(p.ReadOnlyData.GetValueOrDefault("CottageFirstRunFlags", "{\"items\":[]}"));
                    var items = (JArray)flags["items"];
                    var isNew = !items.Any(i => (string)i["key"] == (string)a["flag"]);
                    if (isNew) items.Add(new JObject { ["key"] = a["flag"], ["value"] = "true" });
                    p.ReadOnlyData["CottageFirstRunFlags"] = flags.ToString(Formatting.None);
                    return Answer(p, new JObject { ["newFlagAccepted"] = isNew }, isNew ? Reward(name) : 0);
                case "advanceOnboarding":
                    p.ReadOnlyData["CottageOnboardingStepNumber"] = (string)a["currentStep"];
                    return new JObject { ["currentStep"] = a["currentStep"] };
                case "advanceGardenOnboarding":
                    p.ReadOnlyData["GardenOnboardingStepNumber"] = (string)a["currentStep"];
                    return new JObject { ["currentStep"] = a["currentStep"] };
                case "setFixStatus":
                    return SetFixStatus(p, a);
                case "wonKlondikeGame":
                case "forfeitKlondikeGame":
                    if (name[0] == 'w')
                    {
                        Count(p, "KlondikeTimesWon");
                        Stat(p, "KlondikeBestTime", (int)a["timeInSeconds"], Math.Min);
                        Stat(p, "KlondikeBestMoveCount", (int)a["moveCount"], Math.Min);
                    }
                    else Count(p, "KlondikeTimesForfeited");
                    return Answer(p, null, Reward(name), ("timesWon", "KlondikeTimesWon"), ("timesForfeited", "KlondikeTimesForfeited"),
                        ("bestTimeInSeconds", "KlondikeBestTime"), ("bestMoveCount", "KlondikeBestMoveCount"));
                case "wonTripeaksGame":
                case "loseTripeaksGame":
                    if (name[0] == 'w') Count(p, "TripeaksTimesWon");
                    Stat(p, "TripeaksHighScore", (int)a["score"], Math.Max);
                    return Answer(p, null, Reward(name), ("timesWon", "TripeaksTimesWon"), ("highScore", "TripeaksHighScore"));
                case "completedSpiderGame":
                    if ((bool)a["isGameWon"])
                    {
                        Count(p, "SpiderTimesWon");
                        Stat(p, "SpiderBestTime", (int)a["gameTimeInSeconds"], Math.Min);
                    }
                    else Count(p, "SpiderTimesForfeited");
                    return Answer(p, null, (bool)a["isGameWon"] ? Reward(name) : 0, ("timesWon", "SpiderTimesWon"), ("timesForfeited", "SpiderTimesForfeited"), ("bestTimeInSeconds", "SpiderBestTime"));
                case "completedTenByTenGame":
                    Stat(p, "TenByTenHighScore", (int)a["score"], Math.Max);
                    return Answer(p, null, Reward(name), ("highScore", "TenByTenHighScore"));
                case "completedPuzzle":
                    p.ReadOnlyData["PuzzleCompletions"] = (string)a["puzzleCompletionStats"];
                    return Completed(p, name, (bool)a["isFirstCompletion"], 0);
                case "completedWordGamePuzzle":
                    p.ReadOnlyData["WordGameSaveData"] = (string)a["playerData"];
                    return Completed(p, name, (bool)a["firstCompletion"], (bool)a["isDaily"] ? (int)a["maxHints"] - (int)a["hintsUsed"] : 0);
                case "getPointGoalStatus":
                    return Answer(p, null, 0);
                case "writingDeskReward":
                    return Answer(p, new JObject { ["wdReward"] = Reward(name) }, Reward(name));
                case "updateEcardRewards":
                    p.ReadOnlyData["JanusUserID"] = (string)a["janusUserID"];
                    return new JObject { ["updateSuccessful"] = true };
                case "getNotifications":
                    return new JObject { ["notifications"] = JArray.Parse(p.ReadOnlyData.GetValueOrDefault("Notifications", "[]")) };
                case "claimNoticeReward":
                    var notices = JArray.Parse(p.ReadOnlyData.GetValueOrDefault("Notifications", "[]"));
                    var notice = notices.FirstOrDefault(n => (string)n["rewardUuid"] == (string)a["rewardUuid"])
                        ?? throw new Failure(PlayFabErrorCode.ItemNotFound, "No unclaimed notice " + a["rewardUuid"]);
                    notice.Remove();
                    p.ReadOnlyData["Notifications"] = notices.ToString(Formatting.None);
                    return Answer(p, new JObject { ["rewardUuid"] = a["rewardUuid"] }, (int)notice["amount"]);
                case "grantPlayerCurrency":
                    var currency = (string)a["CurrencyName"];
                    p.VirtualCurrency[currency] = p.VirtualCurrency.GetValueOrDefault(currency) + (int)a["Amount"];
                    return new JObject { ["valueAdded"] = a["Amount"], ["currentBalance"] = p.VirtualCurrency[currency] };
                case "resetPlayfabAccount":
                    Start(p);
                    return new JObject();
            }
            return null;
        }

        // The bundle named in title data is given once, when that part of the fix first completes.
        static JObject SetFixStatus(PlayFabPlayer p, JObject a)
        {
            var before = JObject.Parse(p.ReadOnlyData.GetValueOrDefault("PlayerFixStatus", "{}"));
            var now = JObject.Parse((string)a["fixStatus"]);
            p.ReadOnlyData["PlayerFixStatus"] = (string)a["fixStatus"];
            var answer = new JObject();
            if (!(bool)a["isComplete"]) return answer;
            foreach (var (part, key) in new[] { ("Cottage", "fixGraduationStarterBundleID"), ("Garden", "gardenFixGraduationStarterBundleID") })
            {
                answer[key] = T.TitleData[key];
                if ((bool?)now[part] == true && (bool?)before[part] != true) Grant(p, T.Catalog.First(i => i.ItemId == T.TitleData[key]));
            }
            return answer;
        }

        // A completed level pays the function's amount, its first-completion bonus and its bonus for each unused hint.
        static JObject Completed(PlayFabPlayer p, string name, bool first, int unusedHints)
        {
            int firstBonus = first ? Reward(name + "FirstCompletion") : 0, hintBonus = Math.Max(0, unusedHints) * Reward(name + "Hint");
            return Answer(p, new JObject { ["firstCompletionBonus"] = firstBonus, ["hintBonus"] = hintBonus }, Reward(name) + firstBonus + hintBonus);
        }

        static void Count(PlayFabPlayer p, string key) => Stat(p, key, 1, (x, y) => x + y);

        static void Stat(PlayFabPlayer p, string key, int value, Func<int, int, int> keep) =>
            p.Statistics[key] = p.Statistics.TryGetValue(key, out var old) ? keep(old, value) : value;

        // The title data's amount for a paying function (rewardAmounts, by function name; a bonus by the function's name
        // followed by FirstCompletion or Hint); 0 for any other.
        static int Reward(string function) => (int?)JObject.Parse(T.TitleData["rewardAmounts"])[function] ?? 0;

        // A result: the amount awarded is paid into CC; it, the new balance, the player's point-goal state (read-only
        // data "PointGoal": playerEarnedPoints, pointGoalPointCap, timerMinutesRemaining, bonusAmount) and the named
        // statistics are reported.
        static JObject Answer(PlayFabPlayer p, JObject extra, int awarded, params (string field, string stat)[] stats)
        {
            var o = extra ?? new JObject();
            p.VirtualCurrency["CC"] = p.VirtualCurrency.GetValueOrDefault("CC") + awarded;
            o["moneyAwarded"] = awarded;
            o["currentVC"] = p.VirtualCurrency["CC"];
            o.Merge(JObject.Parse(p.ReadOnlyData.GetValueOrDefault("PointGoal", "{}")));
            foreach (var (field, stat) in stats) o[field] = p.Statistics.GetValueOrDefault(stat);
            return o;
        }
    }
}
