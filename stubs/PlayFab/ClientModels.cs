// Stand-in for the PlayFab client SDK's request/result models (PlayFab.ClientModels): plain data
// holders with the fields the game sets and reads (plus the few the local server keeps, marked).
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public enum UserDataPermission { Private, Public }

    // --- log in and linked accounts ---
    public class LoginWithCustomIDRequest { public string CustomId; public bool? CreateAccount; }
    public class LoginWithAndroidDeviceIDRequest { public string AndroidDeviceId; public string OS; public string AndroidDevice; public bool? CreateAccount; }
    public class LoginWithFacebookRequest { public string AccessToken; public bool? CreateAccount; }
    /// <summary>
    /// This carries only the player id. The SDK's login result also has fields such as
    /// SessionTicket and NewlyCreated.
    /// </summary>
    public class LoginResult { public string PlayFabId; }

    public class LinkAndroidDeviceIDRequest { public string AndroidDeviceId; public string OS; public string AndroidDevice; public bool? ForceLink; }
    public class LinkAndroidDeviceIDResult { }
    public class UnlinkCustomIDRequest { public string CustomId; }
    public class UnlinkCustomIDResult { }
    public class LinkFacebookAccountRequest { public string AccessToken; public bool? ForceLink; }
    public class LinkFacebookAccountResult { }
    public class UnlinkFacebookAccountRequest { }
    public class UnlinkFacebookAccountResult { }

    // --- time and title data ---
    public class GetTimeRequest { }
    public class GetTimeResult { public DateTime Time; }
    public class GetTitleDataRequest { public List<string> Keys; }
    public class GetTitleDataResult { public Dictionary<string, string> Data; }

    // --- catalogue and stores ---
    public class GetCatalogItemsRequest { public string CatalogVersion; }
    public class GetCatalogItemsResult { public List<CatalogItem> Catalog; }

    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string DisplayName;
        public string Description;
        public string CustomData;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public CatalogItemBundleInfo Bundle;
        public CatalogItemConsumableInfo Consumable;   // read by the local server: uses per grant
    }

    public class CatalogItemBundleInfo
    {
        public Dictionary<string, uint> BundledVirtualCurrencies;
        public List<string> BundledItems;              // read by the local server: items granted with it
    }

    public class CatalogItemConsumableInfo { public uint? UsageCount; }

    public class GetStoreItemsRequest { public string StoreId; }
    public class GetStoreItemsResult { public string StoreId; public List<StoreItem> Store; public StoreMarketingModel MarketingData; }
    public class StoreItem { public string ItemId; public Dictionary<string, uint> VirtualCurrencyPrices; public object CustomData; }
    public class StoreMarketingModel { public string DisplayName; public object Metadata; }

    // --- player data ---
    public class GetPlayerCombinedInfoRequest { public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }

    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetUserAccountInfo;
        public bool GetUserInventory;
        public bool GetUserData;
        public bool GetUserReadOnlyData;
        public bool GetUserVirtualCurrency;
    }

    public class GetPlayerCombinedInfoResult { public GetPlayerCombinedInfoResultPayload InfoResultPayload; }

    public class GetPlayerCombinedInfoResultPayload
    {
        public Dictionary<string, UserDataRecord> UserData;
        public List<ItemInstance> UserInventory;
        public Dictionary<string, int> UserVirtualCurrency;
    }

    public class UserDataRecord { public string Value; public UserDataPermission? Permission; }

    public class GetUserDataRequest { public List<string> Keys; public string PlayFabId; }
    public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
    public class UpdateUserDataRequest { public Dictionary<string, string> Data; public UserDataPermission? Permission; }
    public class UpdateUserDataResult { }

    public class StatisticUpdate { public string StatisticName; public uint? Version; public int Value; }
    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult { }

    public class GetLeaderboardRequest { public string StatisticName; public int StartPosition; public int? MaxResultsCount; }
    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetLeaderboardAroundPlayerRequest { public string StatisticName; public int? MaxResultsCount; }
    public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    /// <summary>
    /// There is no StatValue or DisplayName, which the SDK's entry carries, so scores cannot be
    /// read from a leaderboard here.
    /// </summary>
    public class PlayerLeaderboardEntry { public string PlayFabId; public int Position; }

    // --- currencies and inventory ---
    public class AddUserVirtualCurrencyRequest { public string VirtualCurrency; public int Amount; }
    public class SubtractUserVirtualCurrencyRequest { public string VirtualCurrency; public int Amount; }
    public class ModifyUserVirtualCurrencyResult { }

    public class GetUserInventoryRequest { }
    public class GetUserInventoryResult { public List<ItemInstance> Inventory; }

    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public string ItemClass;
        public int? RemainingUses;
        public string DisplayName;
        public string UnitCurrency;
        public uint UnitPrice;
        public Dictionary<string, string> CustomData;
    }

    public class ConsumeItemRequest { public string ItemInstanceId; public int ConsumeCount; }
    public class ConsumeItemResult { public int RemainingUses; }

    // --- purchases ---
    public class ConfirmPurchaseRequest { public string OrderId; }
    public class ConfirmPurchaseResult { public string OrderId; public DateTime PurchaseDate; public List<ItemInstance> Items; }

    public class ValidateGooglePlayPurchaseRequest { public string ReceiptJson; public string Signature; public string CurrencyCode; public uint? PurchasePrice; }
    public class ValidateGooglePlayPurchaseResult { }
    public class ValidateAmazonReceiptRequest { public string ReceiptId; public string UserId; public string CurrencyCode; public int PurchasePrice; }
    public class ValidateAmazonReceiptResult { }

    // --- cloud script ---
    public class ExecuteCloudScriptRequest { public string FunctionName; public object FunctionParameter; public bool? GeneratePlayStreamEvent; }

    public class ExecuteCloudScriptResult
    {
        public string FunctionName;
        public object FunctionResult;
        /// <summary>
        /// These are plain strings here. The SDK gives a list of LogStatement objects holding a
        /// level, a message and data.
        /// </summary>
        public List<string> Logs;
        public ScriptExecutionError Error;
    }

    public class ScriptExecutionError { public string Error; public string Message; public string StackTrace; }
}
