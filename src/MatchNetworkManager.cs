/*
 * Runs a networked match over Photon, with the master client as the only authority on time, teams
 * and scores. The master writes the mode, score keys and start time into room properties. It ends
 * the match with a GameOver RPC when GameTime reaches zero and sends StartGame five seconds after
 * resetting. Other clients call JoinRequest every two seconds until the master answers with
 * JoinMatch or WaitForMatch. Team picks and kills go through the master as player and room
 * properties, and Photon's property-changed callbacks then refresh cached scores, menus and the
 * scoreboard on every client.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OneShotMP;

public class MatchNetworkManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Raised on each client by the KillFeed_TDM RPC; RegisterDeath passes 0 for wep.
    /// </summary>
    public delegate void KillFeed(string killerPlayer,string deadPlayer, Team killerTeam, int wep);
    public delegate void chatFeed(string playerName, string message, Team pTeam);

    public static event KillFeed OnKillFeed;
    public static event chatFeed OnChat;
    public delegate void voidEvent();

    /// <summary>
    /// Raised at the end of UpdateScore, after the cached team scores have been refreshed.
    /// </summary>
    public event voidEvent UpdateRoomScore;
    /// <summary>
    /// Raised on any player property change once the local player has joined a team.
    /// </summary>
    public event voidEvent UpdateScoreBoard;


    /// <summary>
    /// Copies the Photon player array into a new list, so callers such as getPlayerScore can sort
    /// the result.
    /// </summary>
    public List<PhotonPlayer> GetPlayerList
    {
        get
        {
            List<PhotonPlayer> playerList = new List<PhotonPlayer>();

            for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
            {
                playerList.Add(PhotonNetwork.playerList[i]);
            }

            return playerList;
        }
    }

    /// <summary>
    /// Players without a "Team" property yet are skipped rather than counted.
    /// </summary>
    public int GetPlayerInRedCount
    {
        get
        {
            int count = 0;

            for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
            {
                object tempTeam;

                if (PhotonNetwork.playerList[i].CustomProperties.TryGetValue("Team", out tempTeam))
                {
                    // Team is stored as a boxed byte, so it has to be unboxed as byte before it is
                    // compared with the enum value.
                    if ((byte)tempTeam == (byte)Team.Red)
                        count++;
                }
            }


            return count;
        }
    }

    public List<PhotonPlayer> GetPlayerInRed
    {
        get
        {
            List<PhotonPlayer> playerList = new List<PhotonPlayer>();

            for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
            {
                object tempTeam;

                if (PhotonNetwork.playerList[i].CustomProperties.TryGetValue("Team", out tempTeam))
                {
                    if ((byte)tempTeam == (byte)Team.Red)
                        playerList.Add(PhotonNetwork.playerList[i]);
                }
            }


            return playerList;
        }
    }

    public int GetPlayerInBlueCount
    {
        get
        {

            int count = 0;

            for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
            {
                object tempTeam;

                if (PhotonNetwork.playerList[i].CustomProperties.TryGetValue("Team", out tempTeam))
                {
                    if ((byte)tempTeam == (byte)Team.Blue)
                        count++;
                }
            }


            return count;
        }
    }

    /// <summary>
    /// Read by SpaceInTeam, which allows half of this to each team.
    /// </summary>
    public int GetMaxPlayers
    {
        get
        {
            return PhotonNetwork.room.MaxPlayers;
        }
    }

    public List<PhotonPlayer> GetPlayerInBlue
    {
        get
        {
            List<PhotonPlayer> playerList = new List<PhotonPlayer>();

            for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
            {
                object tempTeam;

                if (PhotonNetwork.playerList[i].CustomProperties.TryGetValue("Team", out tempTeam))
                {
                    if ((byte)tempTeam == (byte)Team.Blue)
                        playerList.Add(PhotonNetwork.playerList[i]);
                }
            }


            return playerList;
        }
    }

    /// <summary>
    /// Set in SetupNetworkGame from getRoomScore.
    /// </summary>
    public int matchMaxScore
    {
        get
        {
            return _maxScore;
        }
    }


    /// <summary>
    /// Cached value refreshed by UpdateScore, not read live from the room.
    /// </summary>
    public int RedScore
    {
        get
        {
            return _redScore;
        }
    }

    public int BlueScore
    {
        get
        {
            return _blueScore;
        }
    }

    public int GameTime
    {
        get
        {
            // Remaining seconds, clamped at zero. Example: MatchLength 500, _gameTime 1000,
            // network time 1120.7 gives 500 - (1120 - 1000) = 380; from time 1500 on it gives 0.
            return Mathf.Max(0, MatchLength - ((int)PhotonNetwork.time - _gameTime));
        }
    }



    private static MatchNetworkManager Instance = null;

    void Awake()
    {
        // The first instance to wake keeps the static slot; later ones leave it unchanged.
        if (!Instance)
            Instance = this;
    }

    void Start()
    {
        Initialize();

        // Opens the tutorial page 0.1 seconds after Initialize has run.
        Invoke("lateStart", 0.1f);
    }

    void lateStart()
    {
        Manager<GameMenu>.Instance.OpenPage(GameMenuSpace.Pages.Load_Tut);
    }

    /// <summary>
    /// In seconds, measured against PhotonNetwork.time.
    /// </summary>
    public int MatchLength = 500;

    PlayerController pController;
    NetworkPlayer netPlayer;


    /// <summary>
    /// The master sets up the game at once. A disconnected client goes back to the main menu. Any
    /// other client repeats JoinRequest every two seconds until JoinMatch or WaitForMatch cancels
    /// the repeat.
    /// </summary>
    public void Initialize()
    {

        // myView must be assigned before any RPC path, including the repeated JoinRequest, can
        // run.
        myView = GetComponent<PhotonView>();
        allNetworkPlayers = new Dictionary<int, NetworkPlayer>();
        // Turns incoming message processing back on so RPCs and property updates reach this scene.
        PhotonNetwork.isMessageQueueRunning = true;

        if (PhotonNetwork.isMasterClient)
        {
            SetupNetworkGame();
        }
        else
        {
            if(!PhotonNetwork.connected)
                Manager<LevelManager>.GetInstance().LoadLevel(LevelManager.Levels.MainMenu);
            else
                InvokeRepeating(joinFunction, 0.0f, 2.0f);
        }

    }


    public static MatchNetworkManager GetInstance()
    {
        return Instance;
    }

    void Update()
    {
        // Only the master runs the match clock; other clients react to its RPCs.
        if (!PhotonNetwork.isMasterClient)
            return;

        if (PhotonNetwork.time != currentGameTime)
        {
            currentGameTime = (int)PhotonNetwork.time;

            // restartedGame is set during the reset and cleared only by StartGame. That keeps this
            // block from running again in the five-second wait before the next match.
            if (GameTime <= 0 && !restartedGame)
            {
                if (!gameEnded)
                {
                    // TDM reports the winning team (None on a tie); any other mode reports Free.
                    int victor = (gameMode == GameMode.TDM) ? (int)Winner_Team() : (int)Team.Free;

                    myView.RPC("GameOver", PhotonTargets.All, victor);

                }


                RestartGame();

            }
        }


    }


    #region JoinRequest

    void JoinRequest()
    {
        // Sends the local ID so the master can reply to this player alone.
        myView.RPC("ValidateMatch",PhotonTargets.MasterClient, PhotonNetwork.player.ID);
    }


    [PunRPC]
    void ValidateMatch(int playerID)
    {
        PhotonPlayer tempPlayer = GetPlayer(playerID);

        if (!onGoingMatch)
            myView.RPC("WaitForMatch",tempPlayer);
        else
            myView.RPC("JoinMatch", tempPlayer);
    }

    [PunRPC]
    void JoinMatch()
    {
        // Stops the JoinRequest repeat started in Initialize.
        CancelInvoke(joinFunction);
        SetupNetworkGame();
    }

    [PunRPC]
    void WaitForMatch()
    {
        CancelInvoke(joinFunction);

        SetupNetworkGame(false);
        gameEnded = true;
        onGoingMatch = false;

        foreach (KeyValuePair<int, NetworkPlayer> pair in allNetworkPlayers)
            pair.Value.DisablePlayer();


        Manager<GameMenu>.Instance.crossHair.ShowCrosshair(false);
        Manager<GameMenu>.Instance.OpenPage(GameMenuSpace.Pages.WaitPage);

    }

    #endregion


    #region Game Setup
    /// <summary>
    /// If the room has a "GameMode" property, this sets the mode and score target. With joinMatch
    /// false it returns straight after, so _gameTime, the scores and onGoingMatch stay untouched.
    /// </summary>
    public void SetupNetworkGame(bool joinMatch = true)
    {
        object tempGameMode;

        if (PhotonNetwork.room.CustomProperties.TryGetValue("GameMode", out tempGameMode))
        {
            gameMode = (GameMode)(byte)tempGameMode;
            _maxScore = getRoomScore(gameMode, PhotonNetwork.room.MaxPlayers);

            #region NON MASTER CLIENT


            if (!joinMatch)
                return;

            gameEnded = false;
            restartedGame = false;

            #endregion

            #region MASTER CLIENT
            if (PhotonNetwork.isMasterClient)
            {
                MasterClient_Room_Setup();
            }
            #endregion

            isReady = true;
        }

        // The master stores GameStart as a double, so it is unboxed as double and then truncated
        // to the whole seconds that GameTime uses.
        _gameTime = (int)(double)(PhotonNetwork.room.CustomProperties["GameStart"]);

        UpdateScore();

        onGoingMatch = true;
    }

    /// <summary>
    /// Adds the setup flag, next match time and start time to the mode's score keys. All of them go
    /// out in one SetCustomProperties call.
    /// </summary>
    private void MasterClient_Room_Setup()
    {
        ExitGames.Client.Photon.Hashtable roomSettings = null;

        switch (gameMode)
        {
            case GameMode.FFA: roomSettings = Setup_FFA(); break;
            case GameMode.TDM: roomSettings = Setup_TDM(); break;

        }


        roomSettings["GameSetup"] = true;
        roomSettings.Add("NextMatchTime", (PhotonNetwork.time + MatchLength));
        roomSettings.Add("GameStart", PhotonNetwork.time);

        PhotonNetwork.room.SetCustomProperties(roomSettings);
    }

    /// <summary>
    /// Scores are stored as bytes, and every reader unboxes them as byte.
    /// </summary>
    private ExitGames.Client.Photon.Hashtable Setup_TDM()
    {
        ExitGames.Client.Photon.Hashtable roomSetup = new ExitGames.Client.Photon.Hashtable();

        roomSetup.Add("RedScore", (byte)0);
        roomSetup.Add("BlueScore", (byte)0);

        return roomSetup;
    }

    /// <summary>
    /// FFA keeps the leading player's ID and score, both as bytes.
    /// </summary>
    private ExitGames.Client.Photon.Hashtable Setup_FFA()
    {
        ExitGames.Client.Photon.Hashtable roomSetup = new ExitGames.Client.Photon.Hashtable();

        roomSetup.Add("topPlayer", (byte)0);
        roomSetup.Add("topPlayerScore", (byte)0);

        return roomSetup;
    }

    int getRoomScore(GameMode mode, int _maxPlayer)
    {
        // Target is 3 per room slot for FFA and 5 for TDM, 0 otherwise. Example: 8 max players in
        // TDM gives 40.
        if (mode == GameMode.FFA)
            return PhotonNetwork.room.MaxPlayers * 3;
        else if (mode == GameMode.TDM)
            return PhotonNetwork.room.MaxPlayers * 5;
        else
            return 0;
    }
#endregion


    #region Game Restart
    /// <summary>
    /// Resets room and teams now, then broadcasts StartGame five seconds later.
    /// </summary>
    void RestartGame()
    {
        MasterClient_Reset_Room_Setup();

        Invoke("StartMatch", 5.0f);
    }

    void StartMatch()
    {
        // _gameTime was set at the reset, so every client counts down from the reset moment rather
        // than from this send.
        myView.RPC("StartGame", PhotonTargets.All, _gameTime);
    }

    /// <summary>
    /// Zeroes the mode's scores, puts every player back on Team.None and stamps a new GameStart.
    /// </summary>
    private void MasterClient_Reset_Room_Setup()
    {

        ExitGames.Client.Photon.Hashtable roomSettings = null;

        switch (gameMode)
        {
            case GameMode.FFA: roomSettings = Setup_FFA(); break;
            case GameMode.TDM: roomSettings = Setup_TDM(); break;
        }


            for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
            {
                ExitGames.Client.Photon.Hashtable teamProp = new ExitGames.Client.Photon.Hashtable();

                // OnPhotonPlayerPropertiesChanged ignores None, so clients wait for a new team
                // pick before the spawn menu opens.
                teamProp.Add("Team", (byte)Team.None);

                PhotonNetwork.playerList[i].SetCustomProperties(teamProp);

            }


        gameEnded = false;
        restartedGame = false;

        roomSettings["GameSetup"] = true;
        roomSettings.Add("GameStart", PhotonNetwork.time);

        restartedGame = true;

        PhotonNetwork.room.SetCustomProperties(roomSettings);



        _gameTime = (int)PhotonNetwork.time;


    }


    #endregion


    /// <summary>
    /// Linear search by Photon ID; returns null if no such player is in the room.
    /// </summary>
    public PhotonPlayer GetPlayer(int playerID)
    {

        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            if (PhotonNetwork.playerList[i].ID == playerID)
                return PhotonNetwork.playerList[i];
        }

        return null;
    }

    /// <summary>
    /// The player must already have a "Team" property. Remote players are initialized with that
    /// team. A repeated ID logs an error and keeps the first entry.
    /// </summary>
    public void RegisterNetworkPlayer(int _ID, NetworkPlayer _player,bool isOwner)
    {
        PhotonPlayer rPlayer = GetPlayer(_ID);
        Team pTeam = (Team)(byte)rPlayer.CustomProperties["Team"];

        if (!allNetworkPlayers.ContainsKey(_ID))
        {
            allNetworkPlayers.Add(_ID, _player);

            if(!isOwner)
                _player.InitializeRemote(pTeam);

        }
        else
        {
            Debug.LogError("Bro, figure it out");
        }
    }

    #region Player Setup
    public void SelectTeam(int teamChoice)
    {
        // Team picks are applied on the master, so the team counts are checked in one place. 0
        // means auto, 1 means Red, and any other value means Blue.
        if (PhotonNetwork.isMasterClient)
            PlayerSetup(PhotonNetwork.player.ID, (byte)teamChoice);
        else
            myView.RPC("PlayerSetup", PhotonTargets.MasterClient, PhotonNetwork.player.ID, (byte)teamChoice);

    }

    [PunRPC]
    public void TeamFull()
    {
        Manager<GameMenu>.GetInstance().SetPageEvent(0);
    }

    [PunRPC]
    public void PlayerSetup(int playerID, byte pTeam)
    {
        PhotonPlayer cPlayer = GetPlayer(playerID);

        // Auto-balance puts the player on Red when Blue has more players, otherwise on Blue.
        // Example: Red 2, Blue 3 gives Red; 3 and 3 gives Blue.
        if (pTeam == 0)
        {
            if (GetPlayerInBlueCount > GetPlayerInRedCount)
                pTeam = (byte)Team.Red;
            else
                pTeam = (byte)Team.Blue;
        }
        else
        {
            // A full team sends TeamFull to the requester only, and no property is written.
            bool spaceInTeam = SpaceInTeam((pTeam == 1) ? Team.Red : Team.Blue);

            if (!spaceInTeam)
            {
                myView.RPC("TeamFull",cPlayer);

                return;
            }
            else
            {
                pTeam = ((pTeam == 1) ? (byte)Team.Red : (byte)Team.Blue);

            }
        }

        ExitGames.Client.Photon.Hashtable teamProp = new ExitGames.Client.Photon.Hashtable();

        teamProp.Add("Team", pTeam);

        // The change reaches every client through OnPhotonPlayerPropertiesChanged, where the
        // owning client opens the spawn menu.
        cPlayer.SetCustomProperties(teamProp);

    }

    /// <summary>
    /// First spawn: network-instantiates the prefab named by playerPrefab at a random spawn point
    /// for the team, and keeps its controller and NetworkPlayer for later respawns.
    /// </summary>
    public void CreatePlayer()
    {
        Transform _spawnPoint = SpawnManager.GetInstance().GetRandomSpawnPoint_TDM(OwnerPlayersTeam);

        OwnerGamePlayer = PhotonNetwork.Instantiate(playerPrefab,
            _spawnPoint.position,
            _spawnPoint.rotation,0);

        pController = OwnerGamePlayer.GetComponent<PlayerController>();
        netPlayer = OwnerGamePlayer.GetComponent<NetworkPlayer>();
        pController.InitializeController(OwnerPlayersTeam);

        // From now on SpawnPlayer sends spawns to _SpawnPlayer instead.
        hasCreatedPlayer = true;

        Manager<GameMenu>.Instance.OpenPage(GameMenuSpace.Pages.GamePlayMenu);
    }

    void _SpawnPlayer()
    {
#region CantSpawn
        // Revives only a player that is dead or disabled; otherwise it logs and returns.
        if (!netPlayer.isDead && !netPlayer.isDisabled)
        {
            Debug.Log("--");
            return;
        }
        #endregion

        Transform _spawnPoint = SpawnManager.GetInstance().GetRandomSpawnPoint_TDM(OwnerPlayersTeam);

        netPlayer.Revive(_spawnPoint.position);
    }

    #endregion

    #region Leave Match
    public void LeaveMatch()
    {
        PhotonNetwork.Disconnect();
    }
    #endregion

    bool SpaceInTeam(Team _team)
    {
        switch (_team)
        {
            // Integer division: 9 max players allows 4 per team. Teams other than Red or Blue have
            // no limit.
            case Team.Red: return GetPlayerInRedCount < (PhotonNetwork.room.MaxPlayers / 2);
            case Team.Blue: return GetPlayerInBlueCount < (PhotonNetwork.room.MaxPlayers / 2);
        }

        return true;
    }

    #region Death Handler

    /// <summary>
    /// Adds one to the victim's Deaths and to the killer's Kills and Score, and writes them back as
    /// bytes. It then updates the FFA leader, or, for TDM, broadcasts the kill feed and adds a
    /// point to the killer's team.
    /// </summary>
    public void RegisterDeath(int killerID,int victimID)
    {
        PhotonPlayer victimPlayer = GetInstance().GetPlayer(victimID);
        PhotonPlayer killerPlayer = GetInstance().GetPlayer(killerID);


        int victimDeath = (byte)victimPlayer.CustomProperties["Deaths"];

        int killerKills = (byte)killerPlayer.CustomProperties["Kills"];
        int killerScore = (byte)killerPlayer.CustomProperties["Score"];

        victimDeath++;

        killerKills++;
        killerScore++;

        ExitGames.Client.Photon.Hashtable victimProp = new ExitGames.Client.Photon.Hashtable();
        victimProp.Add("Deaths", (byte)victimDeath);
        victimPlayer.SetCustomProperties(victimProp);

        ExitGames.Client.Photon.Hashtable killerProp = new ExitGames.Client.Photon.Hashtable();
        killerProp.Add("Kills", (byte)killerKills);
        killerProp.Add("Score", (byte)killerScore);

        killerPlayer.SetCustomProperties(killerProp);

        switch (gameMode)
        {
            case GameMode.FFA:

                // Passes the score after this kill, so the leader check sees the new value.
                FFA_DeathHandler(killerPlayer.ID, killerScore);
                break;

            case GameMode.TDM:
                Team killerTeam = (Team)(byte)killerPlayer.CustomProperties["Team"];

                myView.RPC("KillFeed_TDM", PhotonTargets.All, killerID, victimID, (byte)killerTeam,(byte)0);
                TM_DeathHandler(killerTeam);
                break;
        }
    }

    [PunRPC]
    void KillFeed_TDM(int killerID, int victimID, byte kTeam,byte wep)
    {
        if (OnKillFeed != null)
        {
            PhotonPlayer victimPlayer = GetInstance().GetPlayer(victimID);
            PhotonPlayer killerPlayer = GetInstance().GetPlayer(killerID);

            Team killerTeam = (Team)kTeam;

            OnKillFeed(killerPlayer.NickName, victimPlayer.NickName, killerTeam,wep);
        }

    }

    void TM_DeathHandler(Team _playerTeam)
    {
        // Any team other than Red counts toward BlueScore. Example: BlueScore 7 is written back as
        // 8 and returns through OnPhotonCustomRoomPropertiesChanged.
        string roomKey = (_playerTeam== Team.Red) ? "RedScore" : "BlueScore";

        ExitGames.Client.Photon.Hashtable teamProp = new ExitGames.Client.Photon.Hashtable();

        int prevScore = (byte)PhotonNetwork.room.CustomProperties[roomKey];
        prevScore++;
        teamProp.Add(roomKey, (byte)prevScore);

        PhotonNetwork.room.SetCustomProperties(teamProp);
    }

    void FFA_DeathHandler(int killerID, int score)
    {
        ExitGames.Client.Photon.Hashtable teamProp = new ExitGames.Client.Photon.Hashtable();

        PhotonPlayer tempPlayer = GetPlayer(killerID);

        int prevScore = (byte)PhotonNetwork.room.CustomProperties["topPlayerScore"];

        // Strictly greater, so a tie keeps the earlier leader. Example: leader on 5, killer
        // reaches 5, no change; reaching 6 makes the killer leader.
        if (score > prevScore)
        {
            teamProp.Add("topPlayerScore", (byte)score);
            teamProp.Add("topPlayer", (byte)tempPlayer.ID);

            PhotonNetwork.room.SetCustomProperties(teamProp);
        }
    }

    #endregion


    public void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        Debug.Log("Look at me! I am the master client now");
    }

    public void OnDisconnectedFromPhoton()
    {
        Manager<LevelManager>.GetInstance().LoadLevel(LevelManager.Levels.MainMenu);
    }

    public void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        // Refreshes only when a score key for the current mode changed.
        if(scoreChanged(propertiesThatChanged))
            UpdateScore();
    }

    bool scoreChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        if (gameMode== GameMode.TDM)
            return (propertiesThatChanged.ContainsKey("RedScore") || propertiesThatChanged.ContainsKey("BlueScore"));
        else
            return (propertiesThatChanged.ContainsKey("topPlayerScore"));

    }

    void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        // Photon passes the player and that player's changed properties as a two-element array.
        PhotonPlayer player = playerAndUpdatedProps[0] as PhotonPlayer;

        ExitGames.Client.Photon.Hashtable prop = playerAndUpdatedProps[1] as ExitGames.Client.Photon.Hashtable;

        if (!hasJoinedTeam)
        {
            object playerTeam;

            // Before joining, only the local player's own Team change counts. None, written at
            // reset, is ignored, and a real team stores the choice and opens the spawn menu.
            // StartGame clears hasJoinedTeam, so this repeats each match.
            if (player == PhotonNetwork.player && !hasJoinedTeam
                && prop.TryGetValue("Team", out playerTeam))
            {
                if ((byte)playerTeam == (byte)Team.None)
                    return;
                else
                {

                    OwnerPlayersTeam = (Team)(byte)playerTeam;
                    hasJoinedTeam = true;

                    Manager<GameMenu>.Instance.OpenPage(GameMenuSpace.Pages.SpawnMenu);

                }
            }
        }
        else
        {
            if(UpdateScoreBoard != null)
            UpdateScoreBoard();
        }


    }


    public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
    }

    public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        // Drops the departed player's registered NetworkPlayer.
        if (allNetworkPlayers.ContainsKey(otherPlayer.ID))
        {
            allNetworkPlayers.Remove(otherPlayer.ID);
        }


    }
    

    public void InitializeIndicators()
    {
        // Runs after the first CreatePlayer, over every player registered so far.
        foreach (KeyValuePair<int, NetworkPlayer> pair in allNetworkPlayers)
            pair.Value.SetIndicator();
    }
    #region chat
	
    public void sendChat(string message)
    {
        // Sends the ID rather than the name; each receiver resolves name and team itself.
        myView.RPC("Chat", PhotonTargets.All, PhotonNetwork.player.ID, message);
    }
    #endregion


    public void SpawnPlayer()
    {
        // The first call creates the player and sets indicators; later calls revive the existing
        // one.
        if (!hasCreatedPlayer)
        {
            CreatePlayer();
            InitializeIndicators();
        }
        else
            _SpawnPlayer();
    }

    public Team getPlayerTeam(int playerID)
    {
        PhotonPlayer roomPlayer = GetPlayer(playerID);

        return (Team)(byte)roomPlayer.CustomProperties["Team"];
    }

    /// <summary>
    /// Returns players by kills, highest first. Free and None both give all players, and other
    /// values give an empty list.
    /// </summary>
    public List<PhotonPlayer> getPlayerScore(Team _pTeam)
    {
        List<PhotonPlayer> sortedList = new List<PhotonPlayer>();

        switch (_pTeam)
        {
            case Team.Red:

                sortedList = GetInstance().GetPlayerInRed;
                sortedList.Sort(GetSortPlayerByKills);

                break;
            case Team.Blue:
                sortedList = GetInstance().GetPlayerInBlue;
                sortedList.Sort(GetSortPlayerByKills);

                break;
            case Team.Free:
                sortedList = GetInstance().GetPlayerList;
                sortedList.Sort(GetSortPlayerByKills);

                break;
            case Team.None:
                sortedList = GetInstance().GetPlayerList;
                sortedList.Sort(GetSortPlayerByKills);
                break;
            default:
                break;
        }

        return sortedList;

    }

    public int getTeamScore(Team _pTeam)
    {
        // Red and Blue come from the cached scores; None and Free give 0.
        int pScore = 0;
        switch (_pTeam)
        {
            case Team.Red: pScore = RedScore; break;
            case Team.Blue: pScore = BlueScore; break;
            case Team.None:
            case Team.Free: pScore = 0; break;
        }

        return pScore;
    }










    [PunRPC]
    public void Chat(int pID,string message)
    {
        if (OnChat != null)
        {
            PhotonPlayer roomPlayer = GetPlayer(pID);

            string name = roomPlayer.NickName;

            Team team = (Team)(byte)roomPlayer.CustomProperties["Team"];

            OnChat(name,message,team);
        }
        else
        {
            PhotonPlayer roomPlayer = GetPlayer(pID);

            string name = roomPlayer.NickName;

            Team team = (Team)(byte)roomPlayer.CustomProperties["Team"];

            Debug.Log(name + ": " + message + " {" + team + "}");

        }
    }






    static int GetSortPlayerByKills(PhotonPlayer player1, PhotonPlayer player2)
    {
        if (player1.CustomProperties["Kills"] != null && player2.CustomProperties["Kills"] != null)
            return (byte)player2.CustomProperties["Kills"] - (byte)player1.CustomProperties["Kills"];
        else
            return 0;
    }

    void UpdateScore()
    {
        // Only TDM refreshes the cache; FFA just raises the event.
        if (gameMode == GameMode.TDM)
        {
            _redScore = (byte)PhotonNetwork.room.CustomProperties["RedScore"];
            _blueScore = (byte)PhotonNetwork.room.CustomProperties["BlueScore"];
        }

        if(UpdateRoomScore!=null)
        UpdateRoomScore();
    }

    Team Winner_Team()
    {
        // A tie gives None, which GameOver turns into a draw.
        return (RedScore == BlueScore) ? Team.None : (RedScore > BlueScore) ? Team.Red : Team.Blue;
    }

    [PunRPC]
    void StartGame(int _gameStartTime)
    {
        Debug.Log("Start Game");

        gameEnded = false;
        onGoingMatch = true;
        restartedGame = false;
        hasJoinedTeam = false;

        _gameTime = _gameStartTime;

        Manager<GameMenu>.Instance.OpenPage(GameMenuSpace.Pages.TeamSelection);

        UpdateScore();
    }


    [PunRPC]
    void GameOver(int winner)
    {
        gameEnded = true;
        onGoingMatch = false;

        foreach (KeyValuePair<int, NetworkPlayer> pair in allNetworkPlayers)
            pair.Value.DisablePlayer();

        if (gameMode == GameMode.TDM)
        {
            lastGameWon = (winner == (int)Team.None) ? -1 : (OwnerPlayersTeam == (Team)winner) ? 1 : 0;

            Manager<GameMenu>.Instance.OpenPage(GameMenuSpace.Pages.GameOver, lastGameWon);
        }

        Manager<GameMenu>.Instance.crossHair.ShowCrosshair(false);


    }


    #region GameMaster
    public GameMode gameMode;
    public Team OwnerPlayersTeam;
    public string playerPrefab;
    /// <summary>
    /// Keyed by Photon player ID; created in Initialize and filled by RegisterNetworkPlayer.
    /// </summary>
    Dictionary<int, NetworkPlayer> allNetworkPlayers;
    #endregion

    #region PlayerBasedSetup
    private GameObject OwnerGamePlayer;
    /// <summary>
    /// Method name used by InvokeRepeating and CancelInvoke; it has to match JoinRequest exactly.
    /// </summary>
    string joinFunction = "JoinRequest";

    PhotonView myView;
    #endregion

    #region Score
    private int _maxScore;

    private int _redScore;
    private int _blueScore;
    private int _topPlayer;

    /// <summary>
    /// Match start in whole network seconds, the base for GameTime.
    /// </summary>
    private int _gameTime;
    #endregion


    #region Gameplay State Section


    /// <summary>
    /// Last truncated network second seen by Update.
    /// </summary>
    int currentGameTime;
    int NextMatchTime;
    int lastGameWon;

    /// <summary>
    /// Set during the reset and cleared by StartGame.
    /// </summary>
    bool restartedGame;
    /// <summary>
    /// Set by GameOver and WaitForMatch, cleared when a match starts or is joined.
    /// </summary>
    bool gameEnded;

    bool onGoingMatch;
    bool hasSetup;
    [HideInInspector]public bool isReady;
    bool hasJoinedTeam;
    bool hasCreatedPlayer;

    #endregion

}
