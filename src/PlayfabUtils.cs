/*
 * Wraps PlayFab client calls. Most wrappers forward a success to the caller's callback and send
 * any failure to ErrorHandler, together with a closure that repeats the same call. ErrorHandler
 * then either shows a modal chosen by DisplayErrorPopup or passes the error straight to the
 * caller's callback. Purchases subtract the price from the local SaveData.fentetiaCoins once the
 * server confirms them. CloudScript calls decide per function whether to generate a PlayStream
 * event, using a filter list that GenerateCloudscriptStreamEventFilterList must load from title
 * data first. Their failures are reported back as player events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PlayFab.AuthenticationModels;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using Cottage.IAP;
using System.Linq;
using Cottage;

public static class PlayfabUtils
{
    /// <summary>
    /// Decides per call whether ErrorHandler may open an error modal or must hand the error
    /// straight to the caller's callback. EnableModalWindowOnError can still turn OpenModal off.
    /// </summary>
    public enum PlayfabErrorResponseType
    {
        OpenModal,
        NoModal,
    }

    /**
     * Cloudscript function names listed in the filter list defined in title data do not generate
     * PlayStream events; all other functions do.
     */
    private class CloudscriptStreamEventFilterList {
        /// <summary>
        /// Holds function names whose calls get GeneratePlayStreamEvent set to false. JsonUtility
        /// fills it from a title data value shaped like {"items":["nameA","nameB"]}.
        /// </summary>
        public string[] items;

        /// <summary>
        /// Reads CottageData.titleData at call time. If the key is absent, it returns an empty
        /// list, so every function then generates events.
        /// </summary>
        public static CloudscriptStreamEventFilterList FetchList() {
            string titleDataString;

            if (CottageData.titleData.TryGetValue("cloudscript-stream-event-filter-list", out titleDataString)) {
                return JsonUtility.FromJson<CloudscriptStreamEventFilterList>(titleDataString);
            }

            return new CloudscriptStreamEventFilterList {
                items = new string[0]
            };
        }
        /// <summary>
        /// Builds the lookup set once, on first use, and reuses it afterwards, so later changes to
        /// items are not seen. Duplicate names collapse into one entry.
        /// </summary>
        public bool HasMatch(string functionName) {
            if (itemSet == null) {
                itemSet = new HashSet<string>();

                foreach (string item in items) {
                    itemSet.Add(item);
                }
            }

            return itemSet.Contains(functionName);
        }

        private HashSet<string> itemSet;
    }

    /// <summary>
    /// A global switch checked by ErrorHandler. When false, no error modal opens even for calls
    /// asking for OpenModal, and errors go straight to the caller's callback.
    /// </summary>
    public static bool EnableModalWindowOnError = true;
    /// <summary>
    /// Stays null until GenerateCloudscriptStreamEventFilterList runs. ExecuteCloudScript copes
    /// with this by leaving GeneratePlayStreamEvent unset.
    /// </summary>
    private static CloudscriptStreamEventFilterList streamEventFilterList = null;

    /// <summary>
    /// Buys a catalog item for its listed price in CottageData.virtualCurrency. The price lookup
    /// throws before any request is sent if the item has no price in that currency.
    /// </summary>
    public static void PurchaseItem(CatalogItem item, Action<PurchaseItemResult> onSuccessCallback = null,
        Action<PlayFabError> onErrorCallback = null, PlayfabErrorResponseType errorResponse = PlayfabErrorResponseType.OpenModal)
    {
        PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest
        {
            CatalogVersion = CottageData.catalogVersion,
            ItemId = item.ItemId,
            Price = (int)item.VirtualCurrencyPrices[CottageData.virtualCurrency],
            VirtualCurrency = CottageData.virtualCurrency
        }, 
        result =>
        {
            // Mirrors the server-side charge in the local balance without refetching it. For
            // example, a price of 50 turns a local balance of 120 into 70.
            SaveData.fentetiaCoins -= (int)item.VirtualCurrencyPrices[CottageData.virtualCurrency];
            onSuccessCallback?.Invoke(result);
        }, 
        error =>
        {
            // The retry closure repeats the full purchase request. The local deduction runs only
            // on the attempt that succeeds.
            ErrorHandler(error, onErrorCallback, () => PurchaseItem(item, onSuccessCallback, onErrorCallback), errorResponse);
        });
    }

    /// <summary>
    /// Restores an expansion's entitlement in two steps. It first refreshes the inventory and calls
    /// onSuccessful at once if IAP.Instance already reports the expansion as purchased. Otherwise
    /// it buys the zero-price entitlement item and reports success through onSuccessful in the same
    /// way.
    /// </summary>
    public static void RestoreExpansionEntitlementKey(Expansion expansion, Action<Expansion> onSuccessful = null, Action<PurchaseItemResult> onSuccessCallback = null,
        Action<PlayFabError> onErrorCallback = null, PlayfabErrorResponseType errorResponse = PlayfabErrorResponseType.OpenModal)
    {
        GetUserInventory(new GetUserInventoryRequest(), results =>
            {
                // Stored before the ownership check, replacing whatever inventory SaveData held
                // before.
                SaveData.userInventory = results.Inventory;
                if (IAP.Instance.IsExpansionPurchased(expansion)) {
                    onSuccessful?.Invoke(expansion);
                    return;
                }

                string EntitlementKey = "garden_restore_purchase";

                // With a price of 0, unlike PurchaseItem, there is no local coin deduction.
                PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest
                    {
                        CatalogVersion = CottageData.catalogVersion,
                        ItemId = EntitlementKey,
                        Price = 0,
                        VirtualCurrency = CottageData.virtualCurrency
                    },
                    result =>
                    {
                        onSuccessful?.Invoke(expansion);
                    },
                    error =>
                    {
                        // A failure here retries the whole restore, including the inventory fetch.
                        // A failure of the inventory fetch itself is handled by GetUserInventory
                        // with the same error callback and response type.
                        ErrorHandler(error, onErrorCallback,
                            () => RestoreExpansionEntitlementKey(expansion, onSuccessful, onSuccessCallback, onErrorCallback), errorResponse);
                    });
            }, onErrorCallback, errorResponse);
    }

    /// <summary>
    /// Works like PurchaseItem but buys through a store, so StoreId applies that store's pricing.
    /// The price read from StoreItem is used both in the request and for the local deduction.
    /// </summary>
    public static void PurchaseStoreItem(StoreItem item, string storeId, Action<PurchaseItemResult> onSuccessCallback = null,
        Action<PlayFabError> onErrorCallback = null, PlayfabErrorResponseType errorResponse = PlayfabErrorResponseType.OpenModal)
    {
        PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest
        {
            CatalogVersion = CottageData.catalogVersion,
            ItemId = item.ItemId,
            Price = (int)item.VirtualCurrencyPrices[CottageData.virtualCurrency],
            StoreId = storeId,
            VirtualCurrency = CottageData.virtualCurrency
        }, 
        result =>
        {
            SaveData.fentetiaCoins -= (int)item.VirtualCurrencyPrices[CottageData.virtualCurrency];
            onSuccessCallback?.Invoke(result);
        }, 
        error =>
        {
            ErrorHandler(error, onErrorCallback, () => PurchaseStoreItem(item, storeId, onSuccessCallback, onErrorCallback), errorResponse);
        });
    }

    public static void GetStoreItems(string storeId, Action<GetStoreItemsResult> onSuccessCallback = null,
        Action<PlayFabError> onErrorCallback = null, PlayfabErrorResponseType errorResponse = PlayfabErrorResponseType.OpenModal)
    {
        PlayFabClientAPI.GetStoreItems(new GetStoreItemsRequest
        {
            CatalogVersion = CottageData.catalogVersion,
            StoreId = storeId
        }, 
        result =>
        {
            onSuccessCallback?.Invoke(result);
        }, 
        error =>
        {
            ErrorHandler(error, onErrorCallback, () => GetStoreItems(storeId, onSuccessCallback, onErrorCallback), errorResponse);
        });
    }

    

    /// <summary>
    /// Runs a CloudScript function and logs failures on both paths. API or transport errors arrive
    /// in the error callback, while script errors can arrive inside an otherwise successful result.
    /// </summary>
    public static void ExecuteCloudScript(ExecuteCloudScriptRequest req, Action<ExecuteCloudScriptResult> onSuccessCallback = null,
        Action<PlayFabError> onErrorCallback = null, PlayfabErrorResponseType errorResponse = PlayfabErrorResponseType.OpenModal)
    {
        // HasMatch is negated, so a listed name gives false and an unlisted one gives true. Before
        // the list is loaded, the null-conditional yields null and the field stays unset.
        req.GeneratePlayStreamEvent = !streamEventFilterList?.HasMatch(req.FunctionName);

        PlayFabClientAPI.ExecuteCloudScript(req, 
            result =>
            {
                // Logging happens before the caller's callback, and that callback still receives
                // the result even when it carries a script error.
                OnCloudscriptErrorDetectedInSuccessfulResult(req, result);
                onSuccessCallback?.Invoke(result);
            }, 
            error =>
            {
                OnCloudscriptError(req, error);
                // OnCloudscriptError runs on every attempt, so each retried failure is logged
                // again.
                ErrorHandler(error, onErrorCallback, () => ExecuteCloudScript(req, onSuccessCallback, onErrorCallback), errorResponse);
            });
    }

    /// <summary>
    /// Must run after CottageData.titleData is populated. Calling it again rebuilds the list from
    /// the current title data.
    /// </summary>
    public static void GenerateCloudscriptStreamEventFilterList() {
        streamEventFilterList = CloudscriptStreamEventFilterList.FetchList();
    }

    /// <summary>
    /// Like the other plain wrappers that follow, it passes the request through unchanged and adds
    /// only the shared error handling and retry closure.
    /// </summary>
    public static void UpdateUserData(UpdateUserDataRequest req, Action<UpdateUserDataResult> onSuccessCallback = null,
        Action<PlayFabError> onErrorCallback = null, PlayfabErrorResponseType errorResponse = PlayfabErrorResponseType.OpenModal)
    {
        PlayFabClientAPI.UpdateUserData(req, 
            results =>
            {
                onSuccessCallback?.Invoke(results);
            }, error => { ErrorHandler(error, onErrorCallback, () => UpdateUserData(req, onSuccessCallback, onErrorCallback), errorResponse); });
    }

    public static void LoginWithCustomID(LoginWithCustomIDRequest req, Action<LoginResult> onSuccessCallback = null,
        Action<PlayFabError> onErrorCallback = null, PlayfabErrorResponseType errorResponse = PlayfabErrorResponseType.OpenModal)
    {
        PlayFabClientAPI.LoginWithCustomID(req, 
            result =>
            {
                onSuccessCallback?.Invoke(result);
            }, error =>
            {
                ErrorHandler(error, onErrorCallback, () => LoginWithCustomID(req, onSuccessCallback, onErrorCallback), errorResponse);
            });
    }

    public static void UpdateUserDisplayName(UpdateUserTitleDisplayNameRequest req, Action<UpdateUserTitleDisplayNameResult> onSuccessCallback = null,
        Action<PlayFabError> onErrorCallback = null, PlayfabErrorResponseType errorResponse = PlayfabErrorResponseType.OpenModal)
    {
        PlayFabClientAPI.UpdateUserTitleDisplayName(req, 
            result =>
            {
                onSuccessCallback?.Invoke(result);
            }, error =>
            {
                ErrorHandler(error, onErrorCallback, () => UpdateUserDisplayName(req, onSuccessCallback, onErrorCallback), errorResponse);
            });
    }

    public static void GetUserReadOnlyData(GetUserDataRequest req, Action<GetUserDataResult> onSuccessCallback = null,
        Action<PlayFabError> onErrorCallback = null, PlayfabErrorResponseType errorResponse = PlayfabErrorResponseType.OpenModal)
    {
        PlayFabClientAPI.GetUserReadOnlyData(req, 
            result =>
            {
                onSuccessCallback?.Invoke(result);
            }, error =>
            {
                ErrorHandler(error, onErrorCallback, () => GetUserReadOnlyData(req, onSuccessCallback, onErrorCallback), errorResponse);
            });
    }

    public static void GetTitleData(GetTitleDataRequest req, Action<GetTitleDataResult> onSuccessCallback = null,
        Action<PlayFabError> onErrorCallback = null, PlayfabErrorResponseType errorResponse = PlayfabErrorResponseType.OpenModal)
    {
        PlayFabClientAPI.GetTitleData(req, 
            result =>
            {
                onSuccessCallback?.Invoke(result);
            }, error =>
            {
                ErrorHandler(error, onErrorCallback, () => GetTitleData(req, onSuccessCallback, onErrorCallback), errorResponse);
            });
    }

    public static void GetPlayerProfile(GetPlayerProfileRequest req,
        Action<GetPlayerProfileResult> onSuccessCallback = null, Action<PlayFabError> onErrorCallback = null,
        PlayfabErrorResponseType errorResponse = PlayfabErrorResponseType.OpenModal)
    {
        PlayFabClientAPI.GetPlayerProfile(req, result => { onSuccessCallback?.Invoke(result); },
            error =>
            {
                ErrorHandler(error, onErrorCallback, () => GetPlayerProfile(req, onSuccessCallback, onErrorCallback), errorResponse);
            });
    }

    public static void GetUserInventory(GetUserInventoryRequest req,
        Action<GetUserInventoryResult> onSuccessCallback = null, Action<PlayFabError> onErrorCallback = null,
        PlayfabErrorResponseType errorResponse = PlayfabErrorResponseType.OpenModal)
    {
        PlayFabClientAPI.GetUserInventory(req, result => { onSuccessCallback?.Invoke(result); },
            error =>
            {
                ErrorHandler(error, onErrorCallback, () => GetUserInventory(req, onSuccessCallback, onErrorCallback),
                    errorResponse);
            });
    }

    public static void GetUserData(GetUserDataRequest req,
        Action<GetUserDataResult> onSuccessCallback = null, Action<PlayFabError> onErrorCallback = null,
        PlayfabErrorResponseType errorResponse = PlayfabErrorResponseType.OpenModal)
    {
        PlayFabClientAPI.GetUserData(req, result => { onSuccessCallback?.Invoke(result); },
            error =>
            {
                ErrorHandler(error, onErrorCallback, () => GetUserData(req, onSuccessCallback, onErrorCallback),
                    errorResponse);
            });
    }

    public static void GetCatalogItems(GetCatalogItemsRequest req, Action<GetCatalogItemsResult> onSuccessCallback = null,
        Action<PlayFabError> onErrorCallback = null, PlayfabErrorResponseType errorResponse = PlayfabErrorResponseType.OpenModal)
    {
        PlayFabClientAPI.GetCatalogItems(req, result => { onSuccessCallback?.Invoke(result); },
            error =>
            {
                ErrorHandler(error, onErrorCallback, () => GetCatalogItems(req, onSuccessCallback, onErrorCallback), errorResponse);
            });
    }

    /// <summary>
    /// The CloudScript error loggers call this with NoModal and no callbacks, so a failed log write
    /// is dropped silently instead of opening a modal.
    /// </summary>
    public static void WritePlayerEvent(WriteClientPlayerEventRequest req,
        Action<WriteEventResponse> onSuccessCallback = null, Action<PlayFabError> onErrorCallback = null,
        PlayfabErrorResponseType errorResponse = PlayfabErrorResponseType.OpenModal)
    {
        PlayFabClientAPI.WritePlayerEvent(req, result => { onSuccessCallback?.Invoke(result); },
            error =>
            {
                ErrorHandler(error, onErrorCallback, () => WritePlayerEvent(req, onSuccessCallback, onErrorCallback),
                    errorResponse);
            });
    }

    public static void GetPlayerStatistics(GetPlayerStatisticsRequest req,
        Action<GetPlayerStatisticsResult> onSuccessCallback = null, Action<PlayFabError> onErrorCallback = null,
        PlayfabErrorResponseType errorResponse = PlayfabErrorResponseType.OpenModal)
    {
        PlayFabClientAPI.GetPlayerStatistics(req, result => { onSuccessCallback?.Invoke(result); },
            error =>
            {
                ErrorHandler(error, onErrorCallback, () => GetPlayerStatistics(req, onSuccessCallback, onErrorCallback), errorResponse);
            });
    }

    /// <summary>
    /// Sends the error either to a modal, which receives both the caller's error callback and the
    /// retry closure, or straight to the error callback. In the modal case the error callback is
    /// handed to the popup instead of being called here.
    /// </summary>
    public static void ErrorHandler(PlayFabError error, Action<PlayFabError> onErrorCallback = null, Action tryAgainCallback = null,
        PlayfabErrorResponseType errorResponse = PlayfabErrorResponseType.OpenModal)
    {
        if (EnableModalWindowOnError && errorResponse == PlayfabErrorResponseType.OpenModal)
        {
            DisplayErrorPopup(error, onErrorCallback, tryAgainCallback);
        }
        else
        {
            onErrorCallback?.Invoke(error);
        }
    }

    /// <summary>
    /// Formats the HTTP code and status, the error code and the SDK error report into one text. For
    /// example, the text begins "400 BadRequest" followed by a newline. It is sent as an event
    /// named CloudScriptError_ plus the function name.
    /// </summary>
    public static void OnCloudscriptError(ExecuteCloudScriptRequest req, PlayFabError error) {
        string errorData = 
            error.HttpCode + " " +
            error.HttpStatus + "\n" +
            "Error Code: " + error.Error + "\n" +
            "Error Report: " + error.GenerateErrorReport();

        // NoModal keeps a failed log write from opening a modal of its own.
        WritePlayerEvent(new WriteClientPlayerEventRequest {
            EventName = "CloudScriptError_" + req.FunctionName,
            Body = new Dictionary<string, object>
            {
                { "Error Data", errorData }
            }
        }, null, null, PlayfabErrorResponseType.NoModal);
    }

    public static void OnCloudscriptErrorDetectedInSuccessfulResult(ExecuteCloudScriptRequest req, ExecuteCloudScriptResult result) {
        // Only results that carry an error and no function result count here. A script that
        // errored but still returned a value is not logged.
        bool hasError = result.Error != null && result.FunctionResult == null;

        if (!hasError) {
            return;
        }

        // Uses the same event name as OnCloudscriptError, so both kinds of failure for one
        // function share a name. The body differs: it carries the script's error code, message and
        // stack trace.
        WritePlayerEvent(new WriteClientPlayerEventRequest {
            EventName = "CloudScriptError_" + req.FunctionName,
            Body = new Dictionary<string, object>
            {
                { "Error Code", result.Error.Error },
                { "Error Message", result.Error.Message },
                { "Error Stack Trace", result.Error.StackTrace }
            }
        }, null, null, PlayfabErrorResponseType.NoModal);
    }
        
    /// <summary>
    /// Serializes SaveData.equippedDecorations to JSON and sends it to CloudScript as a string
    /// parameter. The empty error delegate does not suppress the modal, because ExecuteCloudScript
    /// still uses the default OpenModal response.
    /// </summary>
    public static void saveEquippedDecorations()
    {
        string json = JSONUtils.ToJSON(SaveData.equippedDecorations);
        PlayfabUtils.ExecuteCloudScript(new PlayFab.ClientModels.ExecuteCloudScriptRequest()
        {
            FunctionName = "setEquippedDecorationsData",
            FunctionParameter = new
            {
                equippedDecorations = json,
            }
        },
        delegate (PlayFab.ClientModels.ExecuteCloudScriptResult result)
        {
            PlayfabUtils.DisplayCloudscriptErrorLogs(result.Logs);
        },
        delegate (PlayFab.PlayFabError error)
        {
        });
    }

    /// <summary>
    /// Sends the flag name to CloudScript. onSuccess receives the raw result, including any script
    /// error it carries.
    /// </summary>
    public static void saveFirstRunFlag(string flag, Action<ExecuteCloudScriptResult> onSuccess = null)
    {
        PlayfabUtils.ExecuteCloudScript(new PlayFab.ClientModels.ExecuteCloudScriptRequest()
        {
            FunctionName = "setFirstRunFlag",
            FunctionParameter = new
            {
                flag = flag,
            }
        },
        delegate (PlayFab.ClientModels.ExecuteCloudScriptResult result)
        {
            onSuccess?.Invoke(result);
        },
        delegate (PlayFab.PlayFabError error)
        {
        });
    }

    /// <summary>
    /// Sends the current step number to the advanceOnboarding function. No callback reaches the
    /// caller, so completion cannot be observed from here.
    /// </summary>
    public static void advancePlayfabOnboardingStep(int currentStep)
    {
        PlayfabUtils.ExecuteCloudScript(new PlayFab.ClientModels.ExecuteCloudScriptRequest()
        {
            FunctionName = "advanceOnboarding",
            FunctionParameter = new
            {
                currentStep = currentStep
            }
        },
        delegate (PlayFab.ClientModels.ExecuteCloudScriptResult result)
        {
            PlayfabUtils.DisplayCloudscriptErrorLogs(result.Logs);
        },
        delegate (PlayFab.PlayFabError error)
        {
        });
    }
        
    /// <summary>
    /// Same as advancePlayfabOnboardingStep, but calls the advanceGardenOnboarding function.
    /// </summary>
    public static void advancePlayfabGardenOnboardingStep(int currentStep)
    {
        PlayfabUtils.ExecuteCloudScript(new PlayFab.ClientModels.ExecuteCloudScriptRequest()
        {
            FunctionName = "advanceGardenOnboarding",
            FunctionParameter = new
            {
                currentStep = currentStep
            }
        },
        delegate (PlayFab.ClientModels.ExecuteCloudScriptResult result)
        {
            PlayfabUtils.DisplayCloudscriptErrorLogs(result.Logs);
        },
        delegate (PlayFab.PlayFabError error)
        {
        });
    }

    /// <summary>
    /// Returns true only when all three match: HTTP 400, status BadRequest and error code
    /// ServiceUnavailable. A 503 with ServiceUnavailable returns false.
    /// </summary>
    public static bool IsInternetConnectionLost(PlayFabError error)
    {
        return (error.HttpCode == 400 && error.HttpStatus == "BadRequest" && error.Error == PlayFabErrorCode.ServiceUnavailable);
    }

    /// <summary>
    /// Shows one popup per error and returns right after it. Each popup gets a closure that passes
    /// the error to errorAction; only the connection, service and generic popups also get the retry
    /// action.
    /// </summary>
    public static void DisplayErrorPopup(PlayFabError error, Action<PlayFabError> errorAction, Action tryAgainAction)
    {
        #region Connection Issues

        // This check must come before the plain ServiceUnavailable check. Every error matched here
        // also has that code and would otherwise get the service modal instead.
        if (IsInternetConnectionLost(error))
        {
            CommonModalPopups.DisplayInternetLostTwoOptionModal(tryAgainAction, () => errorAction?.Invoke(error));
            return;
        }

        if (error.Error == PlayFabErrorCode.ServiceUnavailable)
        {
            CommonModalPopups.DisplayPlayfabServiceUnavailableErrorTwoOptionModal(tryAgainAction,
                () => errorAction?.Invoke(error));
            return;
        }

        #endregion

        #region PlayFab Error Codes

        // Offers no retry, only the closure that passes the error on.
        if (error.Error == PlayFabErrorCode.InsufficientFunds)
        {
            CommonModalPopups.DisplayInsufficientFundsModal(() => errorAction?.Invoke(error));
            return;
        }

        // Shows both an invalid entity token and a missing login as an expired session, with no
        // retry offered.
        if (error.Error == PlayFabErrorCode.EntityTokenInvalid || error.Error == PlayFabErrorCode.NotAuthenticated)
        {
            CommonModalPopups.DisplaySessionExpiredError(() => errorAction?.Invoke(error));
            return;
        }

        #endregion

        // Any other error code falls through to the generic modal, which does offer a retry.
        CommonModalPopups.DisplayPlayfabGenericErrorTwoOptionModal(tryAgainAction, () => errorAction?.Invoke(error));
    }

    public static void DisplayCloudscriptErrorLogs(List<LogStatement> logs)
    {
        foreach (LogStatement log in logs)
        {
        }
    }


    /// <summary>
    /// Unlike the other wrappers, the success callback has no default, and the request is built
    /// here with no options.
    /// </summary>
    public static void GetTitleNews(Action<GetTitleNewsResult> onSuccessCallback, Action<PlayFabError> onErrorCallback = null,
        PlayfabErrorResponseType errorResponse = PlayfabErrorResponseType.OpenModal)
    {
        PlayFabClientAPI.GetTitleNews(new GetTitleNewsRequest(), 
            result =>
            {
                onSuccessCallback?.Invoke(result);
            }, 
            error =>
            {
                ErrorHandler(error, onErrorCallback, () => GetTitleNews(onSuccessCallback, onErrorCallback), errorResponse);
            });
    }
}
