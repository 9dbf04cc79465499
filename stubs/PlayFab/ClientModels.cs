// Stand-in for PlayFab (PlayFab.ClientModels): the request and result types the game's managers use.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest
    {
        public string CustomId { get; set; }
        public bool CreateAccount { get; set; }
    }

    public class LoginWithPlayFabRequest
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string TitleId { get; set; }
    }

    /// <summary>
    /// Only PlayFabId here; PlayFab's LoginResult also carries SessionTicket and NewlyCreated,
    /// among others.
    /// </summary>
    public class LoginResult
    {
        public string PlayFabId { get; set; }
    }

    public class RegisterPlayFabUserRequest
    {
        public string Username { get; set; }
        public string DisplayName { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
    }

    public class RegisterPlayFabUserResult
    {
        public string PlayFabId { get; set; }
    }

    public class GetAccountInfoRequest
    {
        public string PlayFabId { get; set; }
    }

    public class GetAccountInfoResult
    {
        public UserAccountInfo AccountInfo { get; set; }
    }

    public class UserAccountInfo
    {
        public string PlayFabId { get; set; }
        public string Username { get; set; }
        public UserTitleInfo TitleInfo { get; set; }
    }

    /// <summary>
    /// Empty here, while PlayFab's UserTitleInfo holds fields such as DisplayName.
    /// </summary>
    public class UserTitleInfo
    {
    }

    public class GetTitleDataRequest
    {
        public List<string> Keys { get; set; }
    }

    public class GetTitleDataResult
    {
        public Dictionary<string, string> Data { get; set; }
    }

    public class GetPlayerStatisticsRequest
    {
        public List<string> StatisticNames { get; set; }
    }

    public class GetPlayerStatisticsResult
    {
        public List<StatisticValue> Statistics { get; set; }
    }

    public class StatisticValue
    {
        public string StatisticName { get; set; }
        public int Value { get; set; }
    }

    public class UpdatePlayerStatisticsRequest
    {
        public List<StatisticUpdate> Statistics { get; set; }
    }

    public class UpdatePlayerStatisticsResult
    {
    }

    public class StatisticUpdate
    {
        public string StatisticName { get; set; }
        public int Value { get; set; }
    }

    public class GetUserInventoryRequest
    {
    }

    public class GetUserInventoryResult
    {
        public Dictionary<string, int> VirtualCurrency { get; set; }
    }

    public class AddUserVirtualCurrencyRequest
    {
        public string VirtualCurrency { get; set; }
        public int Amount { get; set; }
    }

    public class SubtractUserVirtualCurrencyRequest
    {
        public string VirtualCurrency { get; set; }
        public int Amount { get; set; }
    }

    public class ModifyUserVirtualCurrencyResult
    {
        public int Balance { get; set; }
    }

    public class GetUserDataRequest
    {
        public List<string> Keys { get; set; }
    }

    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data { get; set; }
    }

    public class UserDataRecord
    {
        public string Value { get; set; }
    }

    /// <summary>
    /// PlayFab also has Private as its first value, so an unset Permission means Private there but
    /// Public here.
    /// </summary>
    public enum UserDataPermission
    {
        Public
    }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data { get; set; }
        public UserDataPermission Permission { get; set; }
    }

    public class UpdateUserDataResult
    {
    }
}
