/*
 * Holds the signed-in player's currency, statistics and local settings, and keeps them in step
 * with PlayFab through asynchronous client calls. LoadData starts the currency, statistics and
 * user-data requests and reads settings at once; each success callback sets a flag on the
 * UserInitializer, and hasInitialized polls those flags through allLoaded. Currency and stat
 * changes go out through static events so listeners can refresh. SaveData marks which blobs are
 * dirty and delays the upload by half a second, after which UpdateUserData sends only the marked
 * entries. Errors with HTTP code 0 go to AuthManager.LostConnection.
 */
using PlayFab.ClientModels;
using PlayFab;
using UnityEngine;
using System.Collections.Generic;

public class UserManager : Manager<UserManager>
{

    /// <summary>
    /// Static, so it survives instance checks; hasInitialized sets it true and ClearData sets it
    /// false.
    /// </summary>
    [HideInInspector]
    public static bool isInitialized = false;

    /// <summary>
    /// Local copies of the server balances, written through updateGem and updateCoin; canBuyWithGem
    /// and canBuyWithCoin read these copies, not the server.
    /// </summary>
    public int Gem;
    public int Coin;
    /// <summary>
    /// Mirror the PlayFab statistics of the same names; LoadStats and HandleStats overwrite them
    /// from server data.
    /// </summary>
    public int XP;
    public int KillCount;
    public int DeathCount;

    /// <summary>
    /// When OFFLINE, SaveData returns at once and nothing is queued.
    /// </summary>
    public SaveMode saveMode;

    private string _userName;


    /// <summary>
    /// Computed from XP on each read, so it never needs saving separately and always agrees with
    /// XP.
    /// </summary>
    public int Level
    {
        get
        {
            return GetLevelForExperience(XP);
        }
    }
    public string UserName
    {
        get
        {
            return _userName;
        }
    }

    private UserInitializer initializer;
    private UserSetting userSettings;

    /// <summary>
    /// Dirty flags for the stats, character and weapon blobs that the next UpdateUserData should
    /// upload.
    /// </summary>
    private dataSave dataToSave;
    /// <summary>
    /// When true, UpdateStats returns without a server call.
    /// </summary>
    private bool isGuest;

    /// <summary>
    /// Runs only for the instance that won Awake, so these objects exist before any load or save
    /// uses them.
    /// </summary>
    protected override void ManagerAwake()
    {
        initializer = new UserInitializer();
        dataToSave = new dataSave();
    }


    /// <summary>
    /// Re-fires both currency events with increase false, so listeners redraw the current balances
    /// without anything changing.
    /// </summary>
    public void ReloadData()
    {
        if (onUpdateCurrency != null)
        {
            onUpdateCurrency("CO", false);
            onUpdateCurrency("GM", false);
        }

    }

    /// <summary>
    /// Each load call returns before its request finishes; completion is signalled only by the
    /// initializer flags that hasInitialized polls.
    /// </summary>
    public void LoadData()
    {
        LoadVirtualCurrency();
        LoadStats();

        LoadPlayerData();

        InitUserSettings();

        // Cleared so that later UpdateStats calls reach the server.
        isGuest = false;
    }


    /// <summary>
    /// Builds a session without server reads: 5000 coins, 10 gems, zeroed stats and the default
    /// weapons and characters. Passing oldAmount 0 makes the events report an increase, e.g.
    /// updateCoin(5000, 0) fires ("CO", true), unless Coin already held 5000, in which case no
    /// event fires.
    /// </summary>
    public void LoadGuest()
    {
        updateCoin(5000, 0);
        updateGem(10, 0);

        XP = 0;
        KillCount = 0;
        DeathCount = 0;
        isGuest = true;

        Manager<CharacterManager>.GetInstance().LoadGuest();
        Manager<WeaponManager>.GetInstance().LoadGuest();

        InitUserSettings();
        _userName = AuthManager.AccountInfo.Username;
    }

    /// <summary>
    /// Resets the per-session state for a new login; the Gem, Coin and stat fields keep their
    /// values until the next load overwrites them.
    /// </summary>
    public void ClearData()
    {
        initializer = new UserInitializer();
        isInitialized = false;
        dataToSave = new dataSave();

        isGuest = false;
        _userName = string.Empty;
    }

    /// <summary>
    /// Meant to be polled; returns true only once allLoaded reports success, and caches the account
    /// username at that point.
    /// </summary>
    public bool hasInitialized()
    {
        if (initializer.allLoaded())
        {
            isInitialized = true;
            _userName = AuthManager.AccountInfo.Username;
            return true;
        }
        return false;
    }

    
    //get all data from var and return it as a json string

    #region Player Stats Data
    string getStatsData()
    {
        // Level is derived from XP at this moment and stored alongside it in the JSON.
        return JsonUtility.ToJson(new PlayerStatData{
            XP = this.XP,
            Level = this.Level,
            KillCount = this.KillCount,
            DeathCount = this.DeathCount,
        });
    }
    /// <summary>
    /// With _new true every statistic is sent as 0, which creates the three entries on the server;
    /// otherwise the current field values are sent.
    /// </summary>
    List<StatisticUpdate> getStatUpdateValue(bool _new) {
        List<StatisticUpdate> stats = new List<StatisticUpdate>();

        
        stats.Add(new StatisticUpdate { StatisticName = "XP", Value = (_new ? 0 : XP) }); //the updated value


        
        stats.Add(new StatisticUpdate { StatisticName = "KillCount", Value = (_new ? 0 : KillCount) }); //the updated value


        
        stats.Add(new StatisticUpdate { StatisticName = "DeathCount", Value = (_new ? 0 : DeathCount) }); //the updated value

        return stats;
    }
    /// <summary>
    /// Requests only the three statistics this class maps; on failure loadedStats stays false so
    /// initialization cannot finish.
    /// </summary>
    void LoadStats()
    {
        var stats = new List<string> { "XP", "KillCount", "DeathCount" };

        
        var request = new GetPlayerStatisticsRequest { StatisticNames = stats };
        PlayFabClientAPI.GetPlayerStatistics(request,
            result => {
                HandleStatLoad(result);
            },
            error => {
                Debug.Log(error.ErrorMessage);
                initializer.loadedStats = false;
                if(error.HttpCode == 0)
                {
                    Manager<AuthManager>.Instance.LostConnection();
                    Debug.Log("No Connection");
                }
            }
        );

    }


    /// <summary>
    /// An empty list means the player has no statistics yet, so they are zeroed and created via
    /// UpdateStats(true), which sets loadedStats once the server accepts. Names outside the three
    /// cases are skipped.
    /// </summary>
    void HandleStatLoad(GetPlayerStatisticsResult result)
    {
        if (result.Statistics.Count > 0)
        {
            //if server returns a stat then return it
            for (int i = 0; i < result.Statistics.Count; i++)
            {
                switch (result.Statistics[i].StatisticName)
                {
                    
                    case "XP":
                        XP = result.Statistics[i].Value;
                        break;
                    case "KillCount":
                        KillCount = result.Statistics[i].Value;
                        break;
                    case "DeathCount":
                        DeathCount = result.Statistics[i].Value;
                        break;
                }

                Debug.Log("Stats Loaded");

                // Inside the loop, so UpdateStat fires and the flag is set once per returned
                // statistic, e.g. three times for three stats.
                SendVoidEvent(UpdateStat);
                initializer.loadedStats = true;
            }
        }
        else 
        {
            //if server dont have the stat, create a new stat
            XP = 0;
            KillCount = 0;
            DeathCount = 0;

            UpdateStats(true);
            Debug.Log("No Stat, Creating new");
            
        }
    }

    /// <summary>
    /// Uploads either the current values or zeros; on success the same list is applied back to the
    /// fields and UpdateStat fires for each entry.
    /// </summary>
    public void UpdateStats(bool createNew)
    {
        if (isGuest)
        {
            Debug.LogWarning("Player is Guest");
            return;
        }

        // The success callback applies this list, so the fields end up holding the values captured
        // here.
        List<StatisticUpdate> stats = getStatUpdateValue(createNew);

        var request = new UpdatePlayerStatisticsRequest { Statistics = stats};
        PlayFabClientAPI.UpdatePlayerStatistics(request, 
            result =>
            {
                if (result != null)
                {
                    HandleStats(stats);

                    if (createNew)
                    {
                        Debug.Log("New STATS CREATED");
                        initializer.loadedStats = true;
                    }
                }
              
            },
            error => 
            {
                Debug.Log(error.ErrorMessage);
                

                // Only a failed creation clears loadedStats; a failed routine update leaves
                // initialization state alone.
                if (createNew)
                {
                    initializer.loadedStats = false;
                }


                if (error.HttpCode == 0)
                {
                    Manager<AuthManager>.Instance.LostConnection();
                }
            }
        );
    }


    /// <summary>
    /// Does nothing for an empty list; otherwise copies each known statistic into its field.
    /// </summary>
    void HandleStats(List<StatisticUpdate> stats)
    {
        if (stats.Count > 0)
        {
            for (int i = 0; i < stats.Count; i++)
            {
                switch (stats[i].StatisticName)
                {
                    case "XP":
                        XP = stats[i].Value;
                        break;
                    case "KillCount":
                        KillCount = stats[i].Value;
                        break;
                    case "DeathCount":
                        DeathCount = stats[i].Value;
                        break;
                }

                SendVoidEvent(UpdateStat);
            }
        }
    }


    #endregion

    #region XP Related
    
    //Get the level Formula
    public virtual int GetLevelForExperience(int xp)
    {
        // Inverse of the cumulative threshold 500·L·(L−1). Example: xp 1000 gives sqrt(8+1)=3,
        // (1+3)/2=2, level 2; xp 0 gives level 1; xp 6000 gives sqrt(49)=7, level 4.
        return Mathf.FloorToInt((1f + Mathf.Sqrt((float)xp / 125f + 1f)) / 2f);
    }

    /// <summary>
    /// Binomial coefficient n choose m built as a running float product and truncated by the cast;
    /// e.g. n 3, m 2 gives 3·(2/2)=3, and n 1, m 2 gives 0.
    /// </summary>
    protected virtual int Combinations(int n, int m)
    {
        float result = 1;
        for (int i = 0; i < m; i++)
        {
            result *= (n - i) / ((float)i + 1);
        }

        return (int)result;
    }


    public virtual int XpRequiredForNextLevel()
    {
        // Returns the cumulative XP at which the next level starts, 1000·(L + L choose 2).
        // Example: level 2 gives 1000·(2+1)=3000, matching GetLevelForExperience(3000)=3.
        return 1000 * (this.Level + Combinations(this.Level, 2));
    }

    public virtual int XpRequiredForNextLevel(int _Level)
    {
        return 1000 * (_Level + Combinations(_Level, 2));
    }

    #endregion

    #region Currency Related
    
    /// <summary>
    /// currency is "CO" or "GM"; increase tells listeners whether the new balance exceeds the
    /// caller's previous amount.
    /// </summary>
    public delegate void void_string(string currency, bool increase);
    public static event void_string onUpdateCurrency;

    public delegate void voidEvent();
    public static event voidEvent UpdateStat;
    public static event voidEvent onUpdateCurrencyFail;

    /// <summary>
    /// No event when the balance is unchanged; the increase flag compares against the oldAmount
    /// passed in, not against the previous Gem value.
    /// </summary>
    void updateGem(int amount, int oldAmount)
    {
        if (Gem == amount)
            return;


        Gem = amount;
        if (onUpdateCurrency != null)
            onUpdateCurrency("GM", (amount > oldAmount ));
    }

    void updateCoin(int amount, int oldAmount)
    {
        if (Coin == amount)
            return;
     

        Coin = amount;
        if (onUpdateCurrency != null)
            onUpdateCurrency("CO", (amount > oldAmount ));
    }

    
    /// <summary>
    /// Reads both balances from the inventory reply; both "CO" and "GM" must be present in
    /// VirtualCurrency, as the dictionary indexer throws otherwise. On a lost connection
    /// loadedCurrency is left as it was.
    /// </summary>
    void LoadVirtualCurrency()
    {
        
        var request = new GetUserInventoryRequest();
        PlayFabClientAPI.GetUserInventory(request, 
            result =>
            {
                Debug.Log("Currency Loaded");
                updateCoin(result.VirtualCurrency["CO"], 0);
                updateGem(result.VirtualCurrency["GM"], 0);
                initializer.loadedCurrency = true;
            },
            error => 
            {
                Debug.Log(error.ErrorMessage);
                if(error.HttpCode == 0)
                {
                    Manager<AuthManager>.Instance.LostConnection();
                }
                else
                {
                initializer.loadedCurrency = false;

                }


            }
        );
    }


    /// <summary>
    /// oldAmount is captured before the request so the later event compares the server's new
    /// balance with the balance at call time; any code other than "GM" reads Coin here.
    /// </summary>
    public void removeVirtualCurrency(string currency, int _amount)
    {
        var request = new SubtractUserVirtualCurrencyRequest { VirtualCurrency = currency, Amount = _amount};
        int oldAmount = (currency == "GM" ? Gem : Coin);
        PlayFabClientAPI.SubtractUserVirtualCurrency(request, 
            result => {
                HandleCurrency(currency, result.Balance, oldAmount);
            },
            error => {
                Debug.Log(error.ErrorMessage);
                if(error.HttpCode == 0)
                {
                    Manager<AuthManager>.Instance.LostConnection();
                }
            }
        );
    }

    /// <summary>
    /// Mirrors removeVirtualCurrency, but a failure other than a lost connection also raises
    /// onUpdateCurrencyFail.
    /// </summary>
    public void addVirtualCurrency(string currency, int _amount)
    {
        
        var request = new AddUserVirtualCurrencyRequest { VirtualCurrency = currency, Amount = _amount};
        int oldAmount = (currency == "GM" ? Gem : Coin);

        PlayFabClientAPI.AddUserVirtualCurrency(request, 
            result => {
                HandleCurrency(currency, result.Balance, oldAmount);
            },
            error => {
                Debug.Log(error.ErrorMessage);
                if(error.HttpCode == 0)
                {
                    Manager<AuthManager>.Instance.LostConnection();
                }
                else
                {
                if (onUpdateCurrencyFail != null)
                    onUpdateCurrencyFail();
                }


            }
        );
    }
    

    /// <summary>
    /// Applies a server-confirmed balance; codes other than "GM" and "CO" are ignored.
    /// </summary>
    void HandleCurrency(string currency, int amount, int oldAmount)
    {

        switch (currency)
        {
            case ("GM"):
                updateGem(amount, oldAmount);
                break;
            case ("CO"):
                updateCoin(amount, oldAmount);
                break;
        }
        
    }

    #endregion

    #region Check Availibilty
    /// <summary>
    /// Checks only the cached balance, so a purchase can pass here and still be refused by the
    /// server.
    /// </summary>
    public bool canBuyWithGem(int amount)
    {
        return Gem >= amount;
    }


    public bool canBuyWithCoin(int amount)
    {
        return Coin >= amount;
    }

    #endregion

    #region Local User Settings

    /// <summary>
    /// A static event with no subscribers is null, so it is checked before invoking.
    /// </summary>
    void SendVoidEvent(voidEvent eve)
    {
        if (eve != null)
            eve();
    }

    /// <summary>
    /// Loads settings from the "SETTINGS" PlayerPrefs JSON, or builds defaults that are stored only
    /// when a setter next calls saveSettings. SoundManager must have its instance ready, as the
    /// sound and music flags are pushed to it at the end.
    /// </summary>
    public void InitUserSettings()
    {
        if (PlayerPrefs.HasKey("SETTINGS"))
        {
            UserSetting newData = JsonUtility.FromJson<UserSetting>(PlayerPrefs.GetString("SETTINGS"));
            userSettings = newData;
        }

        else
        {
            userSettings = new UserSetting();
            userSettings.soundOn = true;
            userSettings.musicOn = true;
            userSettings.cameraEffect = 0;
            userSettings.cameraSensitivity = 1f;
        }
        Manager<SoundManager>.Instance.Initialize(userSettings.soundOn, userSettings.musicOn);
    }

    /// <summary>
    /// Each setter writes through to PlayerPrefs at once.
    /// </summary>
    public void SetSound(bool isOn)
    {
        userSettings.soundOn = isOn;
        saveSettings();
    }

    public void SetMusic(bool isOn)
    {
        userSettings.musicOn = isOn;
        saveSettings();
    }

    public float SetSensitivity(float sensitivity)
    {
        userSettings.cameraSensitivity = sensitivity;
        saveSettings();

        return userSettings.cameraSensitivity;
    }

    public int SetCameraEffect(int _effect)
    {
        userSettings.cameraEffect = _effect;
        saveSettings();
        return _effect;
    }

    /// <summary>
    /// Index 0 and 1 box bools, 2 a float and 3 an int; any other index returns a boxed int -1, so
    /// callers must cast to the matching type.
    /// </summary>
    public object getSettings(int settingsType)
    {
        switch (settingsType)
        {
            case (0):
                return userSettings.soundOn;
            case (1):
                return userSettings.musicOn;
            case (2):
                return userSettings.cameraSensitivity;
            case (3):
                return userSettings.cameraEffect;
        }
        return -1;
    }

    public float getCameraSensitivity()
    {
        return userSettings.cameraSensitivity;
    }
    public int getCameraEffect()
    {
        return userSettings.cameraEffect;
    }

    public void saveSettings()
    {
        string jsonData = JsonUtility.ToJson(userSettings);
        PlayerPrefs.SetString("SETTINGS", jsonData);
    }

    #endregion

    /// <summary>
    /// Called by name through Invoke from SaveData. Every blob is serialized, but only dirty ones
    /// go into the request; the flags are cleared before sending so marks made during the request
    /// survive, and on error the keys of this request are marked dirty again.
    /// </summary>
    void UpdateUserData()
    {

      
        shouldSave = false;
        string weaponData = Manager<WeaponManager>.GetInstance().getSaveData();
        string characterData = Manager<CharacterManager>.GetInstance().getSaveData();

        string playerStats_json = getStatsData();

        var data = new Dictionary<string, string>();
        if (dataToSave.Stats)
            data.Add("UserStatData", playerStats_json);
        if (dataToSave.character)
            data.Add("UserCharacterData", characterData);
        if (dataToSave.weapon)
            data.Add("UserWeaponData", weaponData);

        var request = new UpdateUserDataRequest {

            Data = data,
            Permission = UserDataPermission.Public
        };

        dataToSave.character = false;
        dataToSave.Stats = false;
        dataToSave.weapon = false;

        PlayFabClientAPI.UpdateUserData(request,
            result => {
                Debug.Log("Successfully updated user data");
            },
            error => 
            {
                // The changes stay pending, so the next save sends them again.
                dataToSave.Stats |= data.ContainsKey("UserStatData");
                dataToSave.character |= data.ContainsKey("UserCharacterData");
                dataToSave.weapon |= data.ContainsKey("UserWeaponData");
                if(error.HttpCode == 0)
                {
                    Manager<AuthManager>.Instance.LostConnection();
                }
            }
        );
    }

    /// <summary>
    /// Requests only the weapon and character blobs; a missing character entry is treated as a new
    /// player. A returning player must have both keys, since both are read with the indexer.
    /// </summary>
    void LoadPlayerData()
    {
        var request = new GetUserDataRequest {

            Keys = new List<string>
            {  
                "UserWeaponData",
                "UserCharacterData",
            }
        };

        PlayFabClientAPI.GetUserData(request, 
            result => 
            {
                //if no data on player, create new list  
                if (!result.Data.ContainsKey("UserCharacterData"))
                {
                    Debug.Log("No Data Saved");
                    SaveNewPlayer();
                }
                else
                {
                
                    string wepData = result.Data["UserWeaponData"].Value;
                    string charData = result.Data["UserCharacterData"].Value;
                    
                    WeaponSaveData weaponSaveData = JsonUtility.FromJson<WeaponSaveData>(wepData);
                    CharacterSaveData charSaveData = JsonUtility.FromJson<CharacterSaveData>(charData);

                
                    // loadedData is set only after both managers have applied their data.
                    Manager<WeaponManager>.GetInstance().LoadSaveData(weaponSaveData);
                    Manager<CharacterManager>.GetInstance().LoadData(charSaveData);
                    
                    initializer.loadedData = true;
                }
            },
            error =>
            {
                Debug.Log("Error");
                if(error.HttpCode == 0)
                {
                    Manager<AuthManager>.Instance.LostConnection();
                }
            }
        );
    }

    //save a new user, called when user have no data
    void SaveNewPlayer()
    {
        
        // getNewData resets defaults and selections in each manager before returning their JSON;
        // the stats blob uses whatever XP and counts the fields hold now.
        string weaponData = Manager<WeaponManager>.GetInstance().getNewData();
        string characterData = Manager<CharacterManager>.GetInstance().getNewData();

        string playerStats_json = getStatsData();


        var request = new UpdateUserDataRequest {

            Data = new Dictionary<string, string>
            {
                {"UserStatData", playerStats_json},
                {"UserCharacterData", characterData},
                {"UserWeaponData", weaponData},
            },
            Permission = UserDataPermission.Public
        };


        PlayFabClientAPI.UpdateUserData(request,
            result => {
                // Only a successful upload marks user data loaded; a failure leaves the flag as it
                // was.
                initializer.loadedData = true;
            },
            error => 
            {
                if(error.HttpCode == 0)
                {
                    Manager<AuthManager>.Instance.LostConnection();
                }
            }
        );
    }

    bool shouldSave;
    /// <summary>
    /// Debounces saves: each call cancels the pending upload and schedules a new one 0.5 s later,
    /// so e.g. a SelectWeapon followed by a BuyWeapon within that time sends one request. Other
    /// SaveType values mark nothing but still reschedule.
    /// </summary>
    public void SaveData(SaveType dataType)
    {
        if (saveMode == SaveMode.OFFLINE)
        {
            return;
        }

        CancelInvoke("UpdateUserData");

        switch (dataType)
        {
            case SaveType.STATS:
                dataToSave.Stats = true;
                break;
            case SaveType.WEPDATA:
                dataToSave.weapon = true;
                break;
            case SaveType.CHARDATA:
                dataToSave.character = true;
                break;
            default:
                break;
        }
        
        Invoke("UpdateUserData", 0.5f);
    }

}
