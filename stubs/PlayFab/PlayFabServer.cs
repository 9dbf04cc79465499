// Stand-in for PlayFab's back end (PlayFab): a plain in-process server keeping accounts, statistics,
// user data and the virtual currencies CO and GM in playfab.json under EngineHost.DataFolder; title
// data and the starting balances are read from the JSON file at TitleDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabServer
    {
        static readonly string[] Currencies = { "CO", "GM" };

        static List<Account> accounts;
        static string sessionId;

        static PlayFabServer()
        {
            TitleDataPath = Path.Combine(AppContext.BaseDirectory, "titledata.json");
            EngineHost.Resetting += () =>
            {
                accounts = null;
                sessionId = null;
                Offline = false;
            };
        }

        // A JSON file: {"Data": {"KEY": value, ...}, "StartingBalances": {"CO": n, "GM": n}}; a value
        // that is not a JSON string is handed to the caller as its JSON text.
        public static string TitleDataPath { get; set; }

        // While set, every call fails as if no server answered (HttpCode 0).
        public static bool Offline { get; set; }

        public static string FilePath
        {
            get { return Path.Combine(EngineHost.DataFolder, "playfab.json"); }
        }

        // The PlayFabId of the last successful login or registration, null before any.
        public static string SessionPlayFabId
        {
            get { return sessionId; }
        }

        internal class Account
        {
            public string PlayFabId { get; set; }
            public string Username { get; set; }
            public string PasswordHash { get; set; }
            public string Email { get; set; }
            public List<string> CustomIds { get; set; } = new List<string>();
            public Dictionary<string, int> Statistics { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
            public Dictionary<string, int> VirtualCurrency { get; set; } = new Dictionary<string, int>();
        }

        internal class Refusal : Exception
        {
            public readonly PlayFabError Error;

            public Refusal(string message) : base(message)
            {
                // Only HttpCode and ErrorMessage are set, so the Error code stays at its default,
                // while PlayFab's service also reports a specific error code with each refusal.
                Error = new PlayFabError { HttpCode = 400, ErrorMessage = message };
            }
        }

        internal static LoginResult LoginWithCustomID(LoginWithCustomIDRequest request)
        {
            Account account = Accounts.Find(a => a.CustomIds.Contains(request.CustomId));
            if (account == null)
            {
                if (!request.CreateAccount)
                {
                    throw new Refusal("User not found");
                }
                account = NewAccount();
                account.CustomIds.Add(request.CustomId);
                Save();
            }
            sessionId = account.PlayFabId;
            // The result carries only PlayFabId. NewlyCreated stays false even when the account
            // was just made above, and there is no SessionTicket, unlike PlayFab's LoginResult.
            return new LoginResult { PlayFabId = account.PlayFabId };
        }

        internal static LoginResult LoginWithPlayFab(LoginWithPlayFabRequest request)
        {
            Account account = Accounts.Find(a => a.Username != null && a.Username == request.Username);
            if (account == null || account.PasswordHash != Hash(request.Password))
            {
                throw new Refusal("Invalid username or password");
            }
            sessionId = account.PlayFabId;
            return new LoginResult { PlayFabId = account.PlayFabId };
        }

        internal static RegisterPlayFabUserResult RegisterPlayFabUser(RegisterPlayFabUserRequest request)
        {
            if (Accounts.Exists(a => a.Username != null && a.Username == request.Username))
            {
                throw new Refusal("User name already exists");
            }
            // Username and password get no length or format check here, which PlayFab's service
            // does apply on registration.
            if (!string.IsNullOrEmpty(request.Email) && Accounts.Exists(a => a.Email == request.Email))
            {
                throw new Refusal("Email address already exists");
            }
            Account account = NewAccount();
            account.Username = request.Username;
            account.PasswordHash = Hash(request.Password);
            account.Email = request.Email;
            Save();
            sessionId = account.PlayFabId;
            return new RegisterPlayFabUserResult { PlayFabId = account.PlayFabId };
        }

        internal static GetAccountInfoResult GetAccountInfo(GetAccountInfoRequest request)
        {
            Account account = Session();
            if (!string.IsNullOrEmpty(request.PlayFabId))
            {
                account = Accounts.Find(a => a.PlayFabId == request.PlayFabId);
                if (account == null)
                {
                    throw new Refusal("User not found");
                }
            }
            // No private information such as the email is filled in, and TitleInfo is left empty,
            // while PlayFab returns the caller's own email and title details.
            UserAccountInfo info = new UserAccountInfo
            {
                PlayFabId = account.PlayFabId,
                Username = account.Username,
                TitleInfo = new UserTitleInfo()
            };
            return new GetAccountInfoResult { AccountInfo = info };
        }

        internal static GetTitleDataResult GetTitleData(GetTitleDataRequest request)
        {
            Session();
            Dictionary<string, string> all = ReadTitleFile(out Dictionary<string, int> balances);
            return new GetTitleDataResult { Data = Pick(all, request.Keys, v => v) };
        }

        internal static GetPlayerStatisticsResult GetPlayerStatistics(GetPlayerStatisticsRequest request)
        {
            Dictionary<string, int> stats = Session().Statistics;
            List<StatisticValue> list = new List<StatisticValue>();
            foreach (KeyValuePair<string, int> stat in Pick(stats, request.StatisticNames, v => v))
            {
                list.Add(new StatisticValue { StatisticName = stat.Key, Value = stat.Value });
            }
            return new GetPlayerStatisticsResult { Statistics = list };
        }

        internal static UpdatePlayerStatisticsResult UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request)
        {
            Account account = Session();
            foreach (StatisticUpdate update in request.Statistics)
            {
                // Each value simply replaces the stored one. PlayFab instead applies the
                // aggregation method set for the statistic (such as max or sum), and accepts
                // client updates only when the title allows them.
                account.Statistics[update.StatisticName] = update.Value;
            }
            Save();
            return new UpdatePlayerStatisticsResult();
        }

        internal static GetUserInventoryResult GetUserInventory(GetUserInventoryRequest request)
        {
            // Only the currency balances are returned. The item list and recharge times that
            // PlayFab also sends stay unset.
            return new GetUserInventoryResult { VirtualCurrency = new Dictionary<string, int>(Session().VirtualCurrency) };
        }

        internal static ModifyUserVirtualCurrencyResult AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request)
        {
            return ChangeCurrency(request.VirtualCurrency, request.Amount);
        }

        internal static ModifyUserVirtualCurrencyResult SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request)
        {
            return ChangeCurrency(request.VirtualCurrency, -request.Amount);
        }

        internal static GetUserDataResult GetUserData(GetUserDataRequest request)
        {
            // request.PlayFabId is ignored, so this always reads the logged-in player's data. The
            // records carry no LastUpdated or Permission, unlike PlayFab's.
            return new GetUserDataResult { Data = Pick(Session().Data, request.Keys, v => new UserDataRecord { Value = v }) };
        }

        internal static UpdateUserDataResult UpdateUserData(UpdateUserDataRequest request)
        {
            Account account = Session();
            foreach (KeyValuePair<string, string> pair in request.Data)
            {
                account.Data[pair.Key] = pair.Value;
            }
            Save();
            return new UpdateUserDataResult();
        }

        static ModifyUserVirtualCurrencyResult ChangeCurrency(string code, int change)
        {
            Account account = Session();
            if (code == null || !account.VirtualCurrency.ContainsKey(code))
            {
                throw new Refusal("Unknown virtual currency " + code);
            }
            int balance = account.VirtualCurrency[code] + change;
            if (balance < 0)
            {
                throw new Refusal("Insufficient funds");
            }
            account.VirtualCurrency[code] = balance;
            Save();
            return new ModifyUserVirtualCurrencyResult { Balance = balance };
        }

        static Account Session()
        {
            Account account = sessionId == null ? null : Accounts.Find(a => a.PlayFabId == sessionId);
            if (account == null)
            {
                throw new Refusal("Must be logged in to call this method");
            }
            return account;
        }

        static Account NewAccount()
        {
            Account account = new Account { PlayFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant() };
            ReadTitleFile(out Dictionary<string, int> balances);
            foreach (string code in Currencies)
            {
                account.VirtualCurrency[code] = balances.TryGetValue(code, out int start) ? start : 0;
            }
            Accounts.Add(account);
            return account;
        }

        static Dictionary<string, TOut> Pick<TIn, TOut>(Dictionary<string, TIn> all, List<string> keys, Func<TIn, TOut> convert)
        {
            Dictionary<string, TOut> picked = new Dictionary<string, TOut>();
            foreach (KeyValuePair<string, TIn> pair in all)
            {
                if (keys == null || keys.Count == 0 || keys.Contains(pair.Key))
                {
                    picked[pair.Key] = convert(pair.Value);
                }
            }
            return picked;
        }

        static Dictionary<string, string> ReadTitleFile(out Dictionary<string, int> balances)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            balances = new Dictionary<string, int>();
            if (string.IsNullOrEmpty(TitleDataPath) || !File.Exists(TitleDataPath))
            {
                return data;
            }
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(TitleDataPath)))
            {
                JsonElement root = document.RootElement;
                if (root.TryGetProperty("Data", out JsonElement values))
                {
                    foreach (JsonProperty value in values.EnumerateObject())
                    {
                        data[value.Name] = value.Value.ValueKind == JsonValueKind.String ? value.Value.GetString() : value.Value.GetRawText();
                    }
                }
                if (root.TryGetProperty("StartingBalances", out JsonElement starts))
                {
                    foreach (JsonProperty start in starts.EnumerateObject())
                    {
                        balances[start.Name] = start.Value.GetInt32();
                    }
                }
            }
            return data;
        }

        static List<Account> Accounts
        {
            get
            {
                if (accounts == null)
                {
                    accounts = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(FilePath))
                        : new List<Account>();
                }
                return accounts;
            }
        }

        static void Save()
        {
            Directory.CreateDirectory(EngineHost.DataFolder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Accounts, new JsonSerializerOptions { WriteIndented = true }));
        }

        static string Hash(string password)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password ?? string.Empty)));
        }
    }
}
