/*
 * Connects to Photon with the project settings on Start and joins or creates a room with a fixed
 * name and six players, tagged with this component's gameMode. Both OnConnectedToMaster and
 * OnJoinedLobby request that room, so whichever callback PUN raises first starts the join. On
 * joining, it flags the session as multiplayer and hands off to MatchNetworkManager.Initialize.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OneShotMP;

public class PrototypeNetwork : Photon.PunBehaviour
{
    [HideInInspector]
    public static PrototypeNetwork instance = null;

    public List<Transform> spawnPoints;
    public GameObject playerGO;
    public PlayerController playerController;

    public string PhotonDebug;

    public string playerPrefab;

    
    public GameMode gameMode;
    public bool isMultiplayer = false;
    public List<Transform> allPlayers;

    void Awake()
    {
        // Each Awake overwrites instance, so the last instance created is the one reachable
        // statically.
        instance = this;
        allPlayers = new List<Transform>();
    }
    // Use this for initialization
	void Start ()
    {
        Connect();
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Copies the detailed connection state every frame so it can be watched in the inspector.
        PhotonDebug = PhotonNetwork.connectionStateDetailed.ToString();
	}

    public void RegisterPlayer(Transform _t)
    {
        allPlayers.Add(_t);
    }

    void Connect()
    {
        // The int overload of Random.Range excludes its upper bound, so names end in 100 through
        // 799.
        PhotonNetwork.playerName = "localPlayer" + Random.Range(100, 800).ToString();
        PhotonNetwork.ConnectUsingSettings("0");
        Debug.Log("Connect");
    }

    public override void OnJoinedLobby()
    {
        base.OnJoinedLobby();
        Debug.Log("Joined Lobby");
        RoomOptions ro = new RoomOptions();
        ro.MaxPlayers = 6;
        TypedLobby lobby = new TypedLobby();

        Debug.Log("Joined Lobby");
        PhotonNetwork.JoinOrCreateRoom("asd", ro, lobby);
    }

    public override void OnConnectedToMaster()
    {
        base.OnConnectedToMaster();
        Debug.Log("Joined Lobby");
        ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
        // The game mode is stored as a byte, matching the type used by JoinMatch's room filter.
        hash.Add(PropertiesKeys.GameMode, (byte)gameMode);

        RoomOptions ro = new RoomOptions();
        ro.CustomRoomProperties = hash;
        ro.MaxPlayers = 6;
        TypedLobby lobby = new TypedLobby();
      

        Debug.Log("Joined Lobby");
        PhotonNetwork.JoinOrCreateRoom("asd",ro, lobby);
    }

    public override void OnJoinedRoom()
    {
        Debug.Log("Joined Room");
        isMultiplayer = true;
        SpawnPlayer();
    }

    /// <summary>
    /// Spawning is left to MatchNetworkManager. This method only starts it.
    /// </summary>
    void SpawnPlayer()
    {
        MatchNetworkManager.GetInstance().Initialize();
    }

}
