// Stand-in for Photon PUN classic: PhotonNetwork, the one local client. Answers come on a later frame
// through a message queue pumped at the start of each frame (paused while isMessageQueueRunning is false).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonNetwork
{
    private static readonly Queue<Action> queue = new Queue<Action>();
    private static ClientState state;
    private static int instantiated;

    public static NetworkingPeer networkingPeer { get; private set; }
    public static bool isMessageQueueRunning { get; set; }
    public static bool autoJoinLobby { get; set; }
    public static PhotonPlayer player { get; private set; }
    public static Room room { get; private set; }

    static PhotonNetwork()
    {
        EngineHost.FrameStarted += OnFrame;
        EngineHost.Resetting += Reset;
        Reset();
    }

    private static void Reset()
    {
        queue.Clear();
        state = ClientState.PeerCreated;
        instantiated = 0;
        networkingPeer = new NetworkingPeer();
        isMessageQueueRunning = true;
        autoJoinLobby = false;
        player = new PhotonPlayer(true, -1, "");
        room = null;
    }

    /// <summary>
    /// Unity's local Time.time in this stub; PUN gives the server's synchronized clock, which is
    /// the same on every client in the room.
    /// </summary>
    public static double time
    {
        get { return Time.time; }
    }

    public static bool connected
    {
        get { return state != ClientState.PeerCreated && state != ClientState.ConnectingToMasterserver && state != ClientState.Disconnecting && state != ClientState.Disconnected; }
    }

    public static ClientState connectionStateDetailed
    {
        get { return state; }
    }

    public static string playerName
    {
        get { return player.NickName; }
        set { player.NickName = value; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return room == null ? new PhotonPlayer[0] : room.players.OrderBy(p => p.ID).ToArray(); }
    }

    public static bool isMasterClient
    {
        get { return room != null && room.masterClientId == player.ID; }
    }

    internal static PhotonPlayer MasterClient
    {
        get { return room == null ? null : room.MasterClient; }
    }

    /// <summary>
    /// Always the EU region in this stub, whereas PUN takes the server and region from its
    /// PhotonServerSettings asset.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        return ConnectToRegion(CloudRegionCode.eu, gameVersion);
    }

    /// <summary>
    /// gameVersion is ignored in this stub; in PUN, clients with different game versions are kept
    /// apart and never see each other's rooms.
    /// </summary>
    public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
    {
        if (state != ClientState.PeerCreated && state != ClientState.Disconnected)
        {
            Debug.LogWarning("PhotonNetwork: already connected or connecting (" + state + ")");
            return false;
        }
        state = ClientState.ConnectingToMasterserver;
        Post(() =>
        {
            if (region == CloudRegionCode.none || !PhotonServer.Online)
            {
                state = ClientState.Disconnected;
                EngineHost.Broadcast("OnFailedToConnectToPhoton", region == CloudRegionCode.none ? DisconnectCause.InvalidRegion : DisconnectCause.ExceptionOnConnect);
                return;
            }
            networkingPeer.CloudRegion = region;
            state = ClientState.ConnectedToMaster;
            EngineHost.Broadcast("OnConnectedToPhoton");
            if (autoJoinLobby)
            {
                state = ClientState.JoinedLobby;
                EngineHost.Broadcast("OnJoinedLobby");
                EngineHost.Broadcast("OnReceivedRoomListUpdate");
            }
            else
            {
                EngineHost.Broadcast("OnConnectedToMaster");
            }
        });
        return true;
    }

    // Completes on a later frame: until then the state is Disconnecting and a connect is refused.
    public static void Disconnect()
    {
        if (state == ClientState.PeerCreated || state == ClientState.Disconnecting || state == ClientState.Disconnected) return;
        queue.Clear();
        bool wasInRoom = room != null;
        LeaveRoom();
        state = ClientState.Disconnecting;
        networkingPeer.CloudRegion = CloudRegionCode.none;
        Post(() =>
        {
            state = ClientState.Disconnected;
            if (wasInRoom) EngineHost.Broadcast("OnLeftRoom");
            EngineHost.Broadcast("OnDisconnectedFromPhoton");
        });
    }

    public static RoomInfo[] GetRoomList()
    {
        if (state != ClientState.JoinedLobby) return new RoomInfo[0];
        return PhotonServer.rooms.Where(r => r.IsVisible).ToArray<RoomInfo>();
    }

    /// <summary>
    /// typedLobby is ignored in this stub; PUN lists the new room in that lobby.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return Join("CreateRoom", roomName, roomOptions, (back, found) =>
        {
            if (found != null)
            {
                Fail(back, "OnPhotonCreateRoomFailed", 32766, "A game with the specified id already exists.");
                return;
            }
            Create(roomName, roomOptions);
        });
    }

    public static bool JoinRoom(string roomName)
    {
        return Join("JoinRoom", roomName, null, (back, found) => Enter(back, found, "OnPhotonJoinRoomFailed"));
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return Join("JoinOrCreateRoom", roomName, roomOptions, (back, found) =>
        {
            if (found == null) Create(roomName, roomOptions);
            else Enter(back, found, "OnPhotonJoinRoomFailed");
        });
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        return Join("JoinRandomRoom", null, null, (back, unused) =>
        {
            Room found = PhotonServer.rooms.FirstOrDefault(r => r.IsOpen && r.IsVisible && !r.IsFull
                && (expectedMaxPlayers == 0 || r.MaxPlayers == expectedMaxPlayers)
                && (expectedCustomRoomProperties == null || expectedCustomRoomProperties.All(p => Equals(r.CustomProperties[p.Key], p.Value))));
            if (found == null) Fail(back, "OnPhotonRandomJoinFailed", 32760, "No match found");
            else Enter(back, found, "OnPhotonRandomJoinFailed");
        });
    }

    /// <summary>
    /// The group argument is ignored in this stub; in PUN it sets the interest group that the new
    /// views send their updates in.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        if (room == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate(" + prefabName + "): the client is not in a room");
            return null;
        }
        GameObject go = InstantiateFor(player, prefabName, position, rotation);
        if (go != null)
        {
            PhotonServer.Record(PhotonTargets.Others, null, go.GetComponent<PhotonView>().viewID, "Instantiate", new object[] { prefabName, position, rotation });
        }
        return go;
    }

    internal static GameObject InstantiateFor(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
    {
        GameObject prefab = EngineHost.GetPrefab(prefabName);
        if (prefab == null || prefab.GetComponent<PhotonView>() == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate: no prefab '" + prefabName + "' with a PhotonView");
            return null;
        }
        GameObject go = null;
        EngineHost.Build(() =>
        {
            go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
            foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>(true))
            {
                view.ownerId = owner.ID;
                view.viewID = owner.ID * 1000 + (++instantiated);
            }
        });
        return go;
    }

    // The client's side of joins: refused unless on the master server or in the lobby; the server's
    // answer (the room found by name, if any) is worked out on a later frame.
    private static bool Join(string what, string roomName, RoomOptions options, Action<ClientState, Room> answer)
    {
        if (state != ClientState.ConnectedToMaster && state != ClientState.JoinedLobby)
        {
            Debug.LogError("PhotonNetwork." + what + ": not connected to the master server or the lobby (" + state + ")");
            return false;
        }
        ClientState back = state;
        state = ClientState.Joining;
        Post(() => answer(back, roomName == null ? null : PhotonServer.FindRoom(roomName)));
        return true;
    }

    private static void Fail(ClientState back, string callback, short code, string message)
    {
        state = back;
        EngineHost.Broadcast(callback, (object)new object[] { code, message });
    }

    private static void Create(string roomName, RoomOptions options)
    {
        options = options ?? new RoomOptions();
        Room created = new Room(string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName,
            options.MaxPlayers, options.IsOpen, options.IsVisible, options.CustomRoomProperties);
        PhotonServer.rooms.Add(created);
        created.Add(player);
        room = created;
        state = ClientState.Joined;
        EngineHost.Broadcast("OnCreatedRoom");
        EngineHost.Broadcast("OnJoinedRoom");
    }

    private static void Enter(ClientState back, Room found, string failCallback)
    {
        if (found == null)
        {
            Fail(back, failCallback, 32758, "Game does not exist");
        }
        else if (!found.IsOpen || found.IsFull)
        {
            // A closed room also fails with 32765 in this stub; Photon answers 32764 (GameClosed)
            // for a closed room and 32765 (GameFull) only for a full one.
            Fail(back, failCallback, 32765, "Game full or closed");
        }
        else
        {
            found.Add(player);
            room = found;
            state = ClientState.Joined;
            EngineHost.Broadcast("OnJoinedRoom");
        }
    }

    private static void LeaveRoom()
    {
        if (room == null) return;
        room.Remove(player);
        if (room.PlayerCount == 0) PhotonServer.rooms.Remove(room);
        room = null;
        player.ID = -1;
    }

    internal static void Post(Action action)
    {
        queue.Enqueue(action);
    }

    internal static void Callback(string method, params object[] args)
    {
        Post(() => EngineHost.Broadcast(method, args));
    }

    private static void OnFrame()
    {
        int count = queue.Count;
        while (count-- > 0 && queue.Count > 0 && isMessageQueueRunning)
        {
            Action action = queue.Dequeue();
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        // Runs every fifth frame in this stub; PUN paces this by sendRateOnSerialize, ten times a
        // second by default, not by frame count.
        if (isMessageQueueRunning && room != null && Time.frameCount % 5 == 0)
        {
            SerializeViews();
        }
    }

    // Runs the observed components of the local views (they write their state).
    private static void SerializeViews()
    {
        foreach (GameObject go in EngineHost.SceneObjects().ToList())
        {
            PhotonView view = go.GetComponent<PhotonView>();
            if (view == null || !go.activeInHierarchy || !view.isMine || view.ObservedComponents == null || view.ObservedComponents.Count == 0) continue;
            PhotonStream stream = new PhotonStream(true, null);
            CallObserved(view, stream, player);
        }
    }

    internal static void CallObserved(PhotonView view, PhotonStream stream, PhotonPlayer sender)
    {
        PhotonMessageInfo info = new PhotonMessageInfo(sender, view);
        foreach (Component c in view.ObservedComponents)
        {
            UnityEngine.MonoBehaviour behaviour = c as UnityEngine.MonoBehaviour;
            if (behaviour) EngineHost.Call(behaviour, "OnPhotonSerializeView", stream, info);
        }
    }

    internal static PhotonView FindView(int viewID)
    {
        foreach (GameObject go in EngineHost.SceneObjects())
        {
            PhotonView view = go.GetComponent<PhotonView>();
            if (view != null && view.viewID == viewID) return view;
        }
        return null;
    }

    internal static void SendRpc(PhotonView view, string method, PhotonTargets target, PhotonPlayer to, object[] args)
    {
        args = args ?? new object[0];
        bool local;
        if (to != null) local = to.IsLocal;
        else if (target == PhotonTargets.MasterClient) local = isMasterClient;
        else local = target == PhotonTargets.All || target == PhotonTargets.AllBuffered;
        bool remote = to != null ? !to.IsLocal : target != PhotonTargets.MasterClient || !isMasterClient;
        if (remote) PhotonServer.Record(target, to, view.viewID, method, args);
        if (local) ExecuteRpc(view, method, args, player);
    }

    // Calls the [PunRPC] method of that name on each MonoBehaviour of the view's GameObject whose
    // parameters fit the arguments (missing optional parameters take their defaults).
    internal static void ExecuteRpc(PhotonView view, string method, object[] args, PhotonPlayer sender)
    {
        bool found = false;
        foreach (UnityEngine.MonoBehaviour behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
        {
            MethodInfo m = EngineHost.FindMethod(behaviour.GetType(), method, args.Length, typeof(PunRPC));
            if (m == null) continue;
            found = true;
            EngineHost.Invoke(behaviour, m, args, false);
        }
        if (!found)
        {
            Debug.LogError("PhotonView " + view.viewID + ": no [PunRPC] method " + method + " taking " + args.Length + " argument(s)");
        }
    }
}
