// Stand-in for PlayFab (PlayFab): the client API, settings and error the game's managers call; answers
// come on a later engine frame from the in-process back end PlayFabServer.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    /// <summary>
    /// Only HttpCode and ErrorMessage exist here; PlayFab's error also carries an Error code,
    /// ErrorDetails and GenerateErrorReport.
    /// </summary>
    public class PlayFabError
    {
        public int HttpCode;
        public string ErrorMessage;
    }

    public static class PlayFabSettings
    {
        public static string TitleId { get; set; }

        /// <summary>
        /// Built from the machine name, so it stays the same on one machine; PlayFab reads Unity's
        /// SystemInfo.deviceUniqueIdentifier instead.
        /// </summary>
        public static string DeviceUniqueIdentifier
        {
            get { return "device-" + Environment.MachineName; }
        }
    }

    public static class PlayFabClientAPI
    {
        /// <summary>
        /// customData and extraHeaders are dropped by every call in this stub; PlayFab hands
        /// customData back on the result and adds extraHeaders to the HTTP request.
        /// </summary>
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send(request, PlayFabServer.LoginWithCustomID, resultCallback, errorCallback);
        }

        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send(request, PlayFabServer.LoginWithPlayFab, resultCallback, errorCallback);
        }

        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send(request, PlayFabServer.RegisterPlayFabUser, resultCallback, errorCallback);
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send(request, PlayFabServer.GetAccountInfo, resultCallback, errorCallback);
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send(request, PlayFabServer.GetTitleData, resultCallback, errorCallback);
        }

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send(request, PlayFabServer.GetPlayerStatistics, resultCallback, errorCallback);
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send(request, PlayFabServer.UpdatePlayerStatistics, resultCallback, errorCallback);
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send(request, PlayFabServer.GetUserInventory, resultCallback, errorCallback);
        }

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send(request, PlayFabServer.AddUserVirtualCurrency, resultCallback, errorCallback);
        }

        public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send(request, PlayFabServer.SubtractUserVirtualCurrency, resultCallback, errorCallback);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send(request, PlayFabServer.GetUserData, resultCallback, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send(request, PlayFabServer.UpdateUserData, resultCallback, errorCallback);
        }

        // The request is handled when the answer is due, one frame later, as a network round trip would.
        static void Send<TRequest, TResult>(TRequest request, Func<TRequest, TResult> handler, Action<TResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            EngineHost.Later(() =>
            {
                PlayFabError error = null;
                TResult result = default(TResult);
                if (PlayFabServer.Offline)
                {
                    error = new PlayFabError { HttpCode = 0, ErrorMessage = "Cannot reach the PlayFab server" };
                }
                else
                {
                    try
                    {
                        result = handler(request);
                    }
                    catch (PlayFabServer.Refusal refusal)
                    {
                        error = refusal.Error;
                    }
                }
                if (error != null)
                {
                    if (errorCallback != null)
                    {
                        errorCallback(error);
                    }
                }
                else if (resultCallback != null)
                {
                    resultCallback(result);
                }
            });
        }
    }
}
