/*
 * Signs the player in with PlayFab in two stages. At Start, a device login using
 * PlayFabSettings.DeviceUniqueIdentifier fetches the GAMEDATA title data, checks its version
 * against GameVersion and hands gun stats to WeaponManager. Later, a username/password login or a
 * registration runs HandleLoginResult, which fetches account info and then loads user data through
 * UserManager. PlayAsGuest instead builds a local guest identity with no server call. Results go
 * out through events that UI can subscribe to, and session state lives in static fields shared
 * across the game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

public class AuthManager : Manager<AuthManager>
{
    /// <summary>
    /// Set by HandleLoginResult from a login or registration result; guest sessions leave it
    /// unchanged and put their id on AccountInfo instead.
    /// </summary>
    public static string PlayFabId = string.Empty;

    /// <summary>
    /// Becomes true only after account info arrives in HandleLoginResult; LogOut clears it.
    /// </summary>
    public static bool loggedIn;
    public static bool isConnected;
    public static bool newPlayer;

    public static int serverVersion = 5;
    /// <summary>
    /// Set by an HTTP 0 account-info failure or by LostConnection; nothing in this class sets it
    /// back to false.
    /// </summary>
    public static bool noConnection;

    /// <summary>
    /// Set by PlayAsGuest and cleared by LogOut.
    /// </summary>
    public static bool isGuest;

    /// <summary>
    /// Credentials stored as JSON in PlayerPrefs under "LocalUser" by SaveLocalUser and read back
    /// by QuickLogin.
    /// </summary>
    [System.Serializable]
    public class LocalUser
    {
        public string userName;
        public string password;
    }


    public enum LogType
    {
        Log,
        DontLog
    }
    /// <summary>
    /// DontLog silences DebugMessage only; Register still logs through Debug.Log directly.
    /// </summary>
    public LogType logType;

    [Space(2f)]
    public static UserAccountInfo AccountInfo;

    /// <summary>
    /// Compared as an exact string with the version in GAMEDATA; any difference, e.g. "0.001"
    /// against "0.002", raises OnOldVersion instead of loading gun data.
    /// </summary>
    public string GameVersion = "0.001";
    public string TitleId;


    /// <summary>
    /// Lifecycle events for UI; every raise goes through a null check, so having no subscribers is
    /// fine.
    /// </summary>
    public event voidEvent onRegisterStart;
    public delegate void voidEvent();
    public event voidEvent onLoginStart;

    public event voidEvent onLoad;
    public event voidEvent onLoaded;

    public event void_String_Event onLoginFail;
    public event void_String_Event onRegisterFail;
    public event voidEvent OnEarlyLogin_SUCCESS;
    public event voidEvent OnOldVersion;

    public event void_String_Event OnEarlyLogin_FAIL;

    public delegate void void_String_Event(string m);

    /// <summary>
    /// Login copies PlayFabSettings.TitleId into its request, so the Inspector TitleId has to be
    /// set; when it is empty this only logs and leaves the setting as it was.
    /// </summary>
    protected override void ManagerAwake()
    {
        if (TitleId == null || TitleId.Equals(string.Empty))
        {
            DebugMessage("No title");
            return;
        }
        PlayFabSettings.TitleId = TitleId;
    }


    /// <summary>
    /// The device login runs on every start, before and independent of any user login.
    /// </summary>
    void Start()
    {
        AuthenticateWithPlayFab();
    }

    /// <summary>
    /// onLoad fires synchronously, and then the coroutine is started by its string name, so
    /// renaming LoadUserData breaks this call without a compile error.
    /// </summary>
    public void LoadAllUserData()
    {
        callVoidEvent(onLoad);
        StartCoroutine("LoadUserData");
    }

    public bool loadedAllData()
    {
        return UserManager.isInitialized;
    }

    public void ReloadData()
    {
        Manager<UserManager>.GetInstance().ReloadData();
        Manager<MainMenu>.GetInstance().OpenPage(MainMenu.Pages.MainPage);
    }
    /// <summary>
    /// WaitUntil polls hasInitialized once per frame and onLoaded is raised only when it returns
    /// true; if UserManager never finishes, onLoaded never fires.
    /// </summary>
    IEnumerator LoadUserData()
    {
        Manager<UserManager>.GetInstance().LoadData();


        yield return new WaitUntil(Manager<UserManager>.GetInstance().hasInitialized);

        callVoidEvent(onLoaded);
   
    }
    /// <summary>
    /// Raises the same onLoad/onLoaded pair as LoadAllUserData, so listeners need not know which
    /// path ran.
    /// </summary>
    public void LoadGuest()
    {
        callVoidEvent(onLoad);
        StartCoroutine("LoadGuestUser");
    }

    IEnumerator LoadGuestUser()
    {
        Manager<UserManager>.GetInstance().LoadGuest();

        // A fixed one-second delay takes the place of the initialization wait that LoadUserData
        // uses.
        yield return new WaitForSeconds(1f);

        callVoidEvent(onLoaded);
    }

    /// <summary>
    /// Overwrites any earlier saved user; Login does not call this, so QuickLogin only finds
    /// credentials that some caller saved explicitly.
    /// </summary>
    public void SaveLocalUser(LocalUser newUser)
    {
        string playerJSON = JsonUtility.ToJson(newUser);
        PlayerPrefs.SetString("LocalUser", playerJSON);
    }

    /// <summary>
    /// True means a saved user was found and a login request was started, not that it succeeded;
    /// the outcome arrives later through onLoginFail or onLoaded.
    /// </summary>
    public bool QuickLogin()
    {
        if (PlayerPrefs.HasKey("LocalUser"))
        {
            LocalUser localUser = JsonUtility.FromJson<LocalUser>(PlayerPrefs.GetString("LocalUser"));
            Login(localUser.userName, localUser.password);
            return true;
        }
        return false;
    }

    public void PlayAsGuest()
    {
        isGuest = true;

        AccountInfo = new UserAccountInfo();

        // Random.Range with ints excludes the upper bound, so the id runs from 10000 to 89999 and
        // is always five digits, e.g. "Guest45872"; the same string becomes the Username.
        int id = Random.Range(10000, 90000);
        AccountInfo.PlayFabId = "Guest" + id.ToString();
        AccountInfo.TitleInfo = new UserTitleInfo();
        AccountInfo.Username = AccountInfo.PlayFabId;
        LoadGuest();
    }

    /// <summary>
    /// onLoginStart fires before the request; success continues in HandleLoginResult and failure
    /// reports the server message through onLoginFail.
    /// </summary>
    public void Login(string username, string password)
    {
        callVoidEvent(onLoginStart);
        LoginWithPlayFabRequest loginRequest = new LoginWithPlayFabRequest
        {
            Username = username,
            Password = password,
            TitleId = PlayFabSettings.TitleId
        };
        PlayFabClientAPI.LoginWithPlayFab(loginRequest, (LoginResult success) =>
        {
            DebugMessage("Login Success");
            HandleLoginResult(success.PlayFabId);
        }, (PlayFabError error) => {
            callVoidEvent_String(onLoginFail, error.ErrorMessage);
            DebugMessage(error.ErrorMessage);
        }, null, null);
    }

    /// <summary>
    /// The username doubles as DisplayName; a successful registration goes straight through
    /// HandleLoginResult, so the new account is signed in without a separate Login.
    /// </summary>
    public void Register(string username, string password, string email)
    {
        callVoidEvent(onRegisterStart);
        RegisterPlayFabUserRequest RegisterRequest = new RegisterPlayFabUserRequest
        {
            Username = username,
            DisplayName = username,
            Password = password,
            Email = email
        };
        PlayFabClientAPI.RegisterPlayFabUser(RegisterRequest, (RegisterPlayFabUserResult success) =>
        {
            Debug.Log("Register Success");
            HandleLoginResult(success.PlayFabId);
        }, (PlayFabError error) => {
            callVoidEvent_String(onRegisterFail, error.ErrorMessage);
            Debug.Log(error.ErrorMessage);
        }, null, null);
    }
    /// <summary>
    /// Second step shared by Login and Register: it records the id, installs a placeholder
    /// AccountInfo and then fetches the real account info. Only success sets loggedIn and starts
    /// the data load.
    /// </summary>
    private void HandleLoginResult(string _PlayFabId)
    {
        PlayFabId = _PlayFabId;
        AccountInfo = new UserAccountInfo();

        GetAccountInfoRequest infoRequest = new GetAccountInfoRequest
        {
            PlayFabId = PlayFabId
        };
        PlayFabClientAPI.GetAccountInfo(infoRequest, (accountInfoResult) =>
        {
            // loggedIn and the data load start before AccountInfo is replaced, so whatever
            // LoadAllUserData runs synchronously sees the placeholder rather than the fetched
            // info.
            loggedIn = true;
            LoadAllUserData();

            DebugMessage("LOGGED IN! \t Account Info Received Succesfully!");
            AccountInfo = accountInfoResult.AccountInfo;
        }, (PlayFabError accountInfoError) =>
        {
            // On failure a minimal record keeps the id and an empty TitleInfo; loggedIn stays
            // false and no user data is loaded.
            AccountInfo = new UserAccountInfo();
            AccountInfo.PlayFabId = _PlayFabId;
            AccountInfo.TitleInfo = new UserTitleInfo();

            // An HTTP code of 0 means no response arrived at all; other errors leave noConnection
            // unchanged and fail the login.
            if (accountInfoError.HttpCode == 0)
            {
                DebugMessage(accountInfoError.ErrorMessage);
                noConnection = true;
            }
            else
            {
                callVoidEvent_String(onLoginFail, accountInfoError.ErrorMessage);
            }
        }, null, null);
    }

    /// <summary>
    /// Clears the session flags and the character, weapon and user data, then shows HomePage;
    /// PlayFabId, AccountInfo and the saved LocalUser remain, so QuickLogin still works afterwards.
    /// </summary>
    public void LogOut()
    {
        loggedIn = false;
        isGuest = false;
        Manager<CharacterManager>.GetInstance().ClearData();
        Manager<WeaponManager>.GetInstance().ClearData();
        Manager<UserManager>.GetInstance().ClearData();
        Manager<MainMenu>.GetInstance().OpenPage(MainMenu.Pages.HomePage);
    }


    /// <summary>
    /// Only raises the flag; nothing here retries the request or logs the player out.
    /// </summary>
    public void LostConnection()
    {
        noConnection = true;
    }

    #region Events
    /// <summary>
    /// An event with no subscribers is null, and invoking it would throw a NullReferenceException,
    /// hence the check.
    /// </summary>
    public void callVoidEvent(voidEvent m)
    {
        if (m != null)
        {
            m();
        }
    }
    public void callVoidEvent_String(void_String_Event m, string _message)
    {
        if (m != null)
        {
            m(_message);
        }
    }
    #endregion

    void DebugMessage(string _message)
    {
        if (logType == LogType.Log)
        {
            Debug.Log(_message);
        }
    }

    #region AUTHENTICATE_PLAYFAB
    /// <summary>
    /// CreateAccount = true makes the first run on a device create its account, so title data can
    /// be read before the player has registered.
    /// </summary>
    public void AuthenticateWithPlayFab()
    {
        LoginWithCustomIDRequest loginRequest = new LoginWithCustomIDRequest()
        {
            CreateAccount = true,
            CustomId = PlayFabSettings.DeviceUniqueIdentifier
        };
        PlayFabClientAPI.LoginWithCustomID(loginRequest, EarlyLogin_PASS, EarlyLogin_FAIL, null, null);
    }

    /// <summary>
    /// Only the GAMEDATA key is requested, and it must hold JSON matching GameData.
    /// </summary>
    void EarlyLogin_PASS(LoginResult obj)
    {
        List<string> titleDataKeys = new List<string>();
        titleDataKeys.Add("GAMEDATA");
        GetTitleDataRequest getTitleDataRequest = new GetTitleDataRequest()
        {
            Keys = titleDataKeys
        };
        PlayFabClientAPI.GetTitleData(getTitleDataRequest, (success) =>
        {
            // The response must contain GAMEDATA, because the dictionary indexer throws when a key
            // is absent.
            GameData data = JsonUtility.FromJson<GameData>(success.Data["GAMEDATA"]);
            if (data.version != GameVersion)
            {
                if (OnOldVersion != null)
                {
                    OnOldVersion();
                }
            }
            else
            {
                //Load Guns;
                List<WeaponGunData> allGunData = new List<WeaponGunData>();
                // Primary weapons are added before secondary ones, and WeaponManager receives them
                // as one combined list.
                for (int x = 0; x < data.primaryWeapons.Count; x++)
                {
                    allGunData.Add(data.primaryWeapons[x]);
                }
                for (int x = 0; x < data.secondaryWeapons.Count; x++)
                {
                    allGunData.Add(data.secondaryWeapons[x]);
                }
                Manager<WeaponManager>.GetInstance().LoadGunData(allGunData);

                if (OnEarlyLogin_SUCCESS != null)
                {
                    OnEarlyLogin_SUCCESS();
                }
            }
        }, (failure) =>
        {
            // Title-data failures go through the same handler as device-login failures, so UI
            // listens to a single OnEarlyLogin_FAIL.
            EarlyLogin_FAIL(failure);
        }, null, null);
    }

    void EarlyLogin_FAIL(PlayFabError obj)
    {
        // With no subscriber the error goes nowhere.
        if (OnEarlyLogin_FAIL != null)
        {
            // Only HTTP 0 (no response) is reported as a missing connection; other errors pass the
            // server message through.
            if (obj.HttpCode == 0)
            {
                OnEarlyLogin_FAIL("No Connection Detected!");
            }
            else
            {
                OnEarlyLogin_FAIL(obj.ErrorMessage);
            }
        }
    }

    #endregion
}
