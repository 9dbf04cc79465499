/// <summary>
/// The part of the user's data UserManager.SaveData sends.
/// </summary>
public enum SaveType
{
    STATS,
    WEPDATA,
    CHARDATA
}

/// <summary>
/// The online member comes first, so a UserManager left at the default saves.
/// </summary>
public enum SaveMode
{
    ONLINE,
    OFFLINE
}
