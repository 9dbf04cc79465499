/*
 * Holds the shared string keys for Photon room and player custom properties, plus a health
 * constant. Code that writes a property and code that reads it must use the same key string, so
 * these constants are the single source of those strings.
 */
using UnityEngine;

public class PropertiesKeys
{
    public const string GameMode = "GameMode";
    public const string GameSetup = "GameSetup";
    /// <summary>
    /// The string actually sent for the scene property is "LevelName", not the constant's name.
    /// </summary>
    public const string SceneName = "LevelName";

    public const string RedScore = "RedScore";
    public const string BlueScore = "BlueScore";
    public const string WinningTeam = "WinningTeam";
    public const string MaxScore = "MaxScore";

    public const string GameStartTime = "GameStart";

    public const string Ping = "MyPing";

    public const string NextScene = "NextScene";
    public const string NextMatchTime = "NextMatchTime";
    public const string topPlayer = "topPlayer";
    public const string topPlayerScore = "topPlayerScore";

    /// <summary>
    /// These player keys are the ones PhotonNetworkManager fills with defaults in OnJoinedLobby.
    /// </summary>
    public const string TeamKey = "Team";
    public const string pHealth = "PlayerHP";
    public const string pKills = "Kills";
    public const string pDeaths = "Deaths";
    public const string pScore = "Score";

    public const string PlayFab_ID = "PlayFabID";
    public const string PlayerLevel = "PlayerLevel";

    public const string initKey = "Init";

    /// <summary>
    /// This is a plain number rather than a property key.
    /// </summary>
    public const int PlayerHealth = 200;
}
