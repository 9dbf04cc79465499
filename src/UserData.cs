/*
 * Shared constants and plain holders for user state: currency codes, stat names, and the keys
 * under which stat, weapon and character data are stored. UserInitializer tracks three load flags.
 */
using System;
public class VirtualCurrency
{
    public const string GEM = "GM";
    public const string Coin = "CO";
}

public class UserInitializer
{
    public bool loadedCurrency;
    public bool loadedStats;
    public bool loadedData;
    public UserInitializer()
    {
        loadedCurrency = false;
        loadedData = false;
        loadedStats = false;
    }

    /// <summary>
    /// Starts false and becomes true only once currency, stats and data have all been marked
    /// loaded.
    /// </summary>
    public bool allLoaded()
    {
        return (loadedCurrency && loadedStats && loadedData);
    }
}
#region DATA
public class StatType
{
    public const string XP = "XP";
    public const string KILL = "KillCount";
    public const string DEATH = "DeathCount";
}

public class userDataType
{
    public const string Stats = "UserStatData";
    public const string Weapon = "UserWeaponData";
    public const string Character = "UserCharacterData";
}

public class dataSave
{
    public bool Stats;
    public bool weapon;
    public bool character;
}


public class PlayerStatData
{
    public int Level;
    public int XP;

    public int KillCount;
    public int DeathCount;
}


/// <summary>
/// Serializable, so JsonUtility can store these player settings.
/// </summary>
[Serializable]
public class UserSetting
{
    public bool musicOn;
    public bool soundOn;
    public float cameraSensitivity;
    public int cameraEffect;
}

#endregion
