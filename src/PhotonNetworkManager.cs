/*
 * Wraps Photon PUN connection and matchmaking for the menu. It connects to a chosen region,
 * creates or joins rooms that carry game mode and scene properties, and turns PUN callbacks into
 * MainMenu popups and the static messageEvent. Changing region while connected is done in two
 * steps: Connect records the region and disconnects, and OnDisconnectedFromPhoton reconnects to
 * it. Joining the lobby marks the connection as ready and sets default player properties. Joining
 * a room waits until the room exists, pauses message handling and loads the Matchmaking scene.
 */
using UnityEngine;
using System.Collections;

public class PhotonNetworkManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Listeners receive a MessageEvent value cast to int.
    /// </summary>
    public delegate void voidMessage(int eventType);
    public static event voidMessage messageEvent;
    public enum MessageEvent
    {
        ConnectionFail,
        ConnectSucess
    }


    /// <summary>
    /// This becomes true only in OnJoinedLobby and false on connection loss, disconnect or a full
    /// server. Disconnect does nothing while it is false.
    /// </summary>
    private bool isConnected = false;
    private bool shouldReconnectToRegion = false;

    /// <summary>
    /// This string is passed to ConnectToRegion. Photon matches only clients that send the same
    /// game version.
    /// </summary>
    public string gameVersion = "Alpha_V_05";
    private int reconnectRegion = -1;


    static PhotonNetworkManager instance = null;
    void Awake()
    {
        // A second instance removes only this component, not its GameObject, and the first
        // instance stays the one GetInstance returns.
        if (instance != null)
        {
            DestroyImmediate(this);
            return;
        }
        instance = this;
    }

    void Start()
    {
        // With autoJoinLobby set, PUN joins the lobby after connecting. That join triggers
        // OnJoinedLobby, where success is reported.
        PhotonNetwork.autoJoinLobby = true;
    }
  
   
    /// <summary>
    /// If already connected, this only records the region and disconnects. The second call, from
    /// OnDisconnectedFromPhoton, does the actual connect.
    /// </summary>
    public void Connect(CloudRegionCode _region)
    {
        if (PhotonNetwork.connected)
        {
            // The new region is connected once the disconnect has completed (OnDisconnectedFromPhoton).
            shouldReconnectToRegion = true;
            reconnectRegion = (int)_region;
            PhotonNetwork.Disconnect();
            return;
        }

        // The account's username becomes the Photon nickname other players see.
        PhotonNetwork.player.NickName = AuthManager.AccountInfo.Username;
        PhotonNetwork.ConnectToRegion(_region, gameVersion);

        // The status popup stays up until OnJoinedLobby hides it or a failure popup replaces it.
        MainMenu.GetInstance().ShowPopUp("Connecting to " + getRegionString(_region)+"...");
    }

    public void Disconnect()
    {
        if (!isConnected) return;
        PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// Maps a Regions index to a PUN region code. Any unlisted int gives CloudRegionCode.none.
    /// </summary>
    public CloudRegionCode getRegionCode(int _region)
    {
        switch (_region)
        {
            case (int)Regions.US_East: return CloudRegionCode.us; break;
            case (int)Regions.US_West: return CloudRegionCode.usw; break;
            case (int)Regions.Europe: return CloudRegionCode.eu; break;
            case (int)Regions.Japan: return CloudRegionCode.jp; break;
            case (int)Regions.SouthAmerica: return CloudRegionCode.sa; break;
            case (int)Regions.SouthKorea: return CloudRegionCode.kr; break;
            case (int)Regions.India: return CloudRegionCode.@in; break;
            case (int)Regions.Australia: return CloudRegionCode.au; break;
            case (int)Regions.Canada_East: return CloudRegionCode.cae; break;
            case (int)Regions.Asia: return CloudRegionCode.asia; break;
            default: return CloudRegionCode.none; break;
        }
    }

    /// <summary>
    /// Gives the display name used in the connecting popup. none and unlisted codes give an empty
    /// string.
    /// </summary>
    public string getRegionString(CloudRegionCode regions)
    {
        switch (regions)
        {
            case CloudRegionCode.eu: return "Europe"; break;
            case CloudRegionCode.us: return "USA, East"; break;
            case CloudRegionCode.asia: return "Asia"; break;
            case CloudRegionCode.jp: return "Japan"; break;
            case CloudRegionCode.au: return "Australia"; break;
            case CloudRegionCode.usw: return "USA, West"; break;
            case CloudRegionCode.sa: return "South America"; break;
            case CloudRegionCode.cae: return "Canada, East"; break;
            case CloudRegionCode.kr: return "South Korea"; break;
            case CloudRegionCode.@in: return "India"; break;
            default: return string.Empty; break;
        }
    }

    /// <summary>
    /// Does the reverse of getRegionCode for the region PUN is using now, returning -1 when there
    /// is none.
    /// </summary>
    public int getCurrentRegion()
    {
        int region = -1;
       
        switch (PhotonNetwork.networkingPeer.CloudRegion)
        {
            case CloudRegionCode.eu: region = (int)Regions.Europe; break;
            case CloudRegionCode.us: region = (int)Regions.US_East; break;
            case CloudRegionCode.asia: region = (int)Regions.Asia; break;
            case CloudRegionCode.jp: region = (int)Regions.Japan; break;
            case CloudRegionCode.au: region = (int)Regions.Australia; break;
            case CloudRegionCode.usw: region = (int)Regions.US_West; break;
            case CloudRegionCode.sa: region = (int)Regions.SouthAmerica; break;
            case CloudRegionCode.cae: region = (int)Regions.Canada_East; break;
            case CloudRegionCode.kr: region = (int)Regions.SouthKorea; break;
            case CloudRegionCode.@in: region = (int)Regions.India; break;
            case CloudRegionCode.none: region = -1; break;
            default: region = -1; break;
        }
      
        return region;
    }

    public void CreateRoom(int gameMode, int maxPlayer, string RoomName, string mapName)
    {
        // Listing GameMode and SceneName as lobby properties makes them visible to lobby clients,
        // which is what lets JoinMatch(int) filter random joins by GameMode.
        string[] lobbyProps = new string[]{PropertiesKeys.GameMode, PropertiesKeys.SceneName};

        ExitGames.Client.Photon.Hashtable newRoomProperties = new ExitGames.Client.Photon.Hashtable();
        // The mode is stored as a byte, so JoinMatch must also send a byte for the filter to
        // match.
        newRoomProperties.Add(PropertiesKeys.GameMode, (byte)gameMode);
        newRoomProperties.Add(PropertiesKeys.SceneName, mapName);

        RoomOptions roomOptions = new RoomOptions()
        {
            MaxPlayers = (byte)maxPlayer,
            IsVisible = true,
            IsOpen = true,
            CustomRoomProperties = newRoomProperties,
            CleanupCacheOnLeave = true,
            CustomRoomPropertiesForLobby = lobbyProps
        };

        

        PhotonNetwork.CreateRoom(RoomName,roomOptions, null);
        MainMenu.GetInstance().ShowPopUp("Creating Game...");
    }

    


    public void JoinMatch(int Mode)
    {
        ExitGames.Client.Photon.Hashtable expectedProperties = new ExitGames.Client.Photon.Hashtable();
        expectedProperties.Add(PropertiesKeys.GameMode, (byte)Mode);
        // A max-player value of 0 means the random join does not filter on room size.
        PhotonNetwork.JoinRandomRoom(expectedProperties, 0);
        MainMenu.GetInstance().ShowPopUp("Finding Game...");
    }

    public void JoinMatch(string matchName)
    {
        PhotonNetwork.JoinRoom(matchName);
        MainMenu.GetInstance().ShowPopUp("Joining Game...");
    }

    /// <summary>
    /// Polls once per frame until PUN reports a room. Pausing the message queue holds incoming
    /// network messages while the new scene loads.
    /// </summary>
    IEnumerator MoveToGameScene()
    {
        while (PhotonNetwork.room == null)
        {
            yield return null;
        }

        PhotonNetwork.isMessageQueueRunning = false;
        LevelManager.GetInstance().LoadLevel((int)Scenes.Matchmaking);
    }

    public static PhotonNetworkManager GetInstance() { return instance; }

    public void OnConnectedToPhoton()
    {
       
    }

    public void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        // The error code is compared as text taken from the first element of codeAndMsg.
        string errorCode = codeAndMsg[0].ToString();
        // The "Creating Game..." status popup is hidden before the error popup appears.
        MainMenu.GetInstance().ShowPopUp(string.Empty, false);
        if (errorCode == "32766")
        {
            MainMenu.GetInstance().OpenPopUp("Match name already exist, try a different Match name");
        }
        else
        {
            MainMenu.GetInstance().OpenPopUp("Creating Match Failed");
        }
    }

    public void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        string errorCode = codeAndMsg[0].ToString();
        // The "Joining Game..." status popup is hidden before the error popup appears.
        MainMenu.GetInstance().ShowPopUp(string.Empty, false);
        if (errorCode == "32765")
        {
            MainMenu.GetInstance().OpenPopUp("Game is full!");
        }
        else
        {
            MainMenu.GetInstance().OpenPopUp("Game does not exist");
        }
        
    }
    public void OnCreatedRoom()
    {
        
    }

    /// <summary>
    /// This is the point where the connection counts as ready. The status popup closes, listeners
    /// get ConnectSucess, and Disconnect is allowed from here on.
    /// </summary>
    void OnJoinedLobby()
    {
        MainMenu.GetInstance().ShowPopUp(string.Empty, false);
        if (messageEvent != null)
        {
            messageEvent((int)MessageEvent.ConnectSucess);
        }

        isConnected = true;

        // Every player starts with zero kills, deaths and score, 100 health and the Red team, all
        // stored as bytes.
        ExitGames.Client.Photon.Hashtable newPlayerProp = new ExitGames.Client.Photon.Hashtable();
        newPlayerProp.Add(PropertiesKeys.pKills, (byte)0);
        newPlayerProp.Add(PropertiesKeys.pDeaths, (byte)0);
        newPlayerProp.Add(PropertiesKeys.pScore, (byte)0);
        newPlayerProp.Add(PropertiesKeys.pHealth, (byte)100);
        newPlayerProp.Add(PropertiesKeys.TeamKey, (byte)Teams.Red);

        PhotonNetwork.player.SetCustomProperties(newPlayerProp);

    }
    public void OnLeftLobby()
    {
    }

    /// <summary>
    /// isConnected is not changed here because it only becomes true after the lobby join.
    /// </summary>
    public void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        MainMenu.GetInstance().OpenPopUp("Cannot connect to server");

        if (messageEvent != null)
        {
            messageEvent((int)MessageEvent.ConnectionFail);
        }
    }

    public void OnConnectionFail(DisconnectCause cause)
    {
        MainMenu.GetInstance().OpenPopUp("Conection Lost");
        isConnected = false;
        if (messageEvent != null)
        {
            messageEvent((int)MessageEvent.ConnectionFail);
        }
    }

    public void OnDisconnectedFromPhoton()
    {
        // The flag is cleared before calling Connect. Connect then sees no connection and connects
        // instead of disconnecting again.
        isConnected = false;
        if (shouldReconnectToRegion)
        {
            shouldReconnectToRegion = false;
            Connect((CloudRegionCode)reconnectRegion);
        }
    }

    public void OnReceivedRoomListUpdate()
    {

    }

    public void OnJoinedRoom()
    {
        // The scene change runs as a coroutine because it must wait until PhotonNetwork.room is
        // set.
        StartCoroutine(MoveToGameScene());
    }

    public void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        string errorCode = codeAndMsg[0].ToString();

        // OpenPopUp(string) hides the "Finding Game..." status popup itself, so no separate hide
        // is needed here.
        if (errorCode == "32760")
        {
            MainMenu.GetInstance().OpenPopUp("No game found!");
        }
        else
        {
            MainMenu.GetInstance().OpenPopUp("Finding Game Failed");
        }
    }

    public void OnConnectedToMaster()
    {
      
    }

    /// <summary>
    /// Reaching the server's connection limit is handled like a lost connection: a popup is shown,
    /// the manager is marked not connected, and listeners get ConnectionFail.
    /// </summary>
    public void OnPhotonMaxCccuReached()
    {
        MainMenu.GetInstance().OpenPopUp("Server at max capacity");
        isConnected = false;
        if (messageEvent != null)
        {
            messageEvent((int)MessageEvent.ConnectionFail);
        }
    }

    public void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        
    }

    public void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
       
    }

    public void OnUpdatedFriendList()
    {
    }
}
