// Stand-in for the PlayFab client API (PlayFab.PlayFabClientAPI). Each call keeps the SDK's form
// X(request, onResult, onError, customData): the local server (Server/) does the work at once, from
// the request as it is now, and the answer is delivered on a later frame, as the real client does.
using System;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        /// <summary>
        /// The customData argument of the API methods is never passed in here, so it does not come
        /// back with the result as it does in the SDK.
        /// </summary>
        static void Send<T>(Func<T> call, Action<T> onResult, Action<PlayFabError> onError)
        {
            T result = default(T);
            PlayFabError error = null;
            // Only a Refusal becomes an error callback. Any other exception from the local server
            // is thrown to the caller at once, whereas the SDK reports failures through the error
            // callback.
            try { result = call(); }
            catch (PlayFabServerStandIn.Refusal refusal) { error = refusal.Error; }
            EngineLoop.Defer(() =>
            {
                if (error != null) { if (onError != null) onError(error); }
                else if (onResult != null) onResult(result);
            });
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send(() => PlayFabServerStandIn.Login(PlayFabServerStandIn.CustomIds, request.CustomId, request.CreateAccount == true), resultCallback, errorCallback); }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send(() => PlayFabServerStandIn.Login(PlayFabServerStandIn.AndroidIds, request.AndroidDeviceId, request.CreateAccount == true), resultCallback, errorCallback); }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send(() => PlayFabServerStandIn.Login(PlayFabServerStandIn.FacebookIds, request.AccessToken, request.CreateAccount == true), resultCallback, errorCallback); }

        public static void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request, Action<LinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send(() => { PlayFabServerStandIn.Link(PlayFabServerStandIn.AndroidIds, request.AndroidDeviceId, request.ForceLink == true); return new LinkAndroidDeviceIDResult(); }, resultCallback, errorCallback); }

        public static void UnlinkCustomID(UnlinkCustomIDRequest request, Action<UnlinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send(() => { PlayFabServerStandIn.Unlink(PlayFabServerStandIn.CustomIds, request.CustomId); return new UnlinkCustomIDResult(); }, resultCallback, errorCallback); }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send(() => { PlayFabServerStandIn.Link(PlayFabServerStandIn.FacebookIds, request.AccessToken, request.ForceLink == true); return new LinkFacebookAccountResult(); }, resultCallback, errorCallback); }

        public static void UnlinkFacebookAccount(UnlinkFacebookAccountRequest request, Action<UnlinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send(() => { PlayFabServerStandIn.Unlink(PlayFabServerStandIn.FacebookIds, null); return new UnlinkFacebookAccountResult(); }, resultCallback, errorCallback); }

        public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send(() => { PlayFabServerStandIn.Me(); return new GetTimeResult { Time = PlayFabServerStandIn.Now }; }, resultCallback, errorCallback); }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send(() => PlayFabServerStandIn.GetTitleData(request), resultCallback, errorCallback); }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send(() => { PlayFabServerStandIn.Me(); return new GetCatalogItemsResult { Catalog = PlayFabServerStandIn.GetCatalog(request.CatalogVersion) }; }, resultCallback, errorCallback); }

        public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { string storeId = request.StoreId; Send(() => PlayFabServerStandIn.GetStore(storeId), resultCallback, errorCallback); }

        public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send(() => PlayFabServerStandIn.GetPlayerCombinedInfo(request.InfoRequestParameters), resultCallback, errorCallback); }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send(() => PlayFabServerStandIn.GetUserData(request), resultCallback, errorCallback); }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send(() => { PlayFabServerStandIn.UpdateUserData(request); return new UpdateUserDataResult(); }, resultCallback, errorCallback); }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send(() => { PlayFabServerStandIn.UpdateStatistics(request); return new UpdatePlayerStatisticsResult(); }, resultCallback, errorCallback); }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send(() => new GetLeaderboardResult { Leaderboard = PlayFabServerStandIn.Leaderboard(request.StatisticName, request.StartPosition, request.MaxResultsCount ?? 10, false) }, resultCallback, errorCallback); }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send(() => new GetLeaderboardAroundPlayerResult { Leaderboard = PlayFabServerStandIn.Leaderboard(request.StatisticName, 0, request.MaxResultsCount ?? 10, true) }, resultCallback, errorCallback); }

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send(() => { PlayFabServerStandIn.ChangeCurrency(request.VirtualCurrency, request.Amount); return new ModifyUserVirtualCurrencyResult(); }, resultCallback, errorCallback); }

        public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send(() => { PlayFabServerStandIn.ChangeCurrency(request.VirtualCurrency, -request.Amount); return new ModifyUserVirtualCurrencyResult(); }, resultCallback, errorCallback); }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send(() => new GetUserInventoryResult { Inventory = PlayFabServerStandIn.Me().Inventory }, resultCallback, errorCallback); }

        public static void ConsumeItem(ConsumeItemRequest request, Action<ConsumeItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send(() => new ConsumeItemResult { RemainingUses = PlayFabServerStandIn.Consume(request.ItemInstanceId, request.ConsumeCount) }, resultCallback, errorCallback); }

        /// <summary>
        /// This always answers OrderNotFound here, because no order is ever started. The SDK
        /// confirms an order opened by StartPurchase.
        /// </summary>
        public static void ConfirmPurchase(ConfirmPurchaseRequest request, Action<ConfirmPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send<ConfirmPurchaseResult>(() => { PlayFabServerStandIn.Me(); throw PlayFabServerStandIn.Refuse(PlayFabErrorCode.OrderNotFound, "No order " + request.OrderId + " was started"); }, resultCallback, errorCallback); }

        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send(() => { PlayFabServerStandIn.ValidateGoogleReceipt(request.ReceiptJson); return new ValidateGooglePlayPurchaseResult(); }, resultCallback, errorCallback); }

        /// <summary>
        /// Every Amazon receipt is refused here. The SDK validates the receipt with Amazon.
        /// </summary>
        public static void ValidateAmazonIAPReceipt(ValidateAmazonReceiptRequest request, Action<ValidateAmazonReceiptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send<ValidateAmazonReceiptResult>(() => { PlayFabServerStandIn.Me(); throw PlayFabServerStandIn.Refuse(PlayFabErrorCode.InvalidReceipt, "Amazon receipts are not accepted"); }, resultCallback, errorCallback); }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        { Send(() => PlayFabServerStandIn.ExecuteCloudScript(request.FunctionName, request.FunctionParameter), resultCallback, errorCallback); }
    }
}
