// Stand-in for Photon PUN classic's server side: an in-process server that keeps the rooms and lets the
// host (the example's `peer` commands) or a test act as the other clients. What the local client sends
// to others is recorded in Sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonServer
{
    public class Message
    {
        public PhotonTargets Target { get; internal set; }
        public PhotonPlayer To { get; internal set; }
        public int ViewID { get; internal set; }
        public string Method { get; internal set; }
        public object[] Args { get; internal set; }

        public override string ToString()
        {
            string args = string.Join(", ", Args.Select(a => a == null ? "null" : a is byte[] bytes ? "[" + string.Join(" ", bytes) + "]" : a.ToString()));
            return (To != null ? "to " + To : Target.ToString()) + " view " + ViewID + " " + Method + "(" + args + ")";
        }
    }

    internal static readonly List<Room> rooms = new List<Room>();
    private static readonly List<Message> sent = new List<Message>();

    // False: connecting fails (OnFailedToConnectToPhoton).
    public static bool Online = true;

    static PhotonServer()
    {
        EngineHost.Resetting += () =>
        {
            rooms.Clear();
            sent.Clear();
            Online = true;
        };
    }

    public static IReadOnlyList<Message> Sent
    {
        get { return sent; }
    }

    public static Room AddRoom(string name, string masterNickName, int maxPlayers, Hashtable props, bool open = true, int playerCount = 1)
    {
        if (FindRoom(name) != null) throw new System.InvalidOperationException("room '" + name + "' exists already");
        Room room = new Room(name, maxPlayers, open, true, props);
        room.Add(new PhotonPlayer(false, 0, masterNickName));
        // The extra players are not checked against maxPlayers, so a room can start above its
        // limit, which a Photon server does not let a room reach.
        for (int i = 1; i < playerCount; i++)
        {
            room.Add(new PhotonPlayer(false, 0, "Player" + (i + 1)));
        }
        rooms.Add(room);
        if (PhotonNetwork.connectionStateDetailed == ClientState.JoinedLobby) PhotonNetwork.Callback("OnReceivedRoomListUpdate");
        return room;
    }

    public static PhotonPlayer AddPlayer(string nickName, Hashtable props)
    {
        Room room = CurrentRoom();
        if (room.IsFull) throw new System.InvalidOperationException("room '" + room.Name + "' is full");
        PhotonPlayer player = new PhotonPlayer(false, 0, nickName);
        player.CustomProperties.Merge(props);
        room.Add(player);
        PhotonNetwork.Callback("OnPhotonPlayerConnected", player);
        return player;
    }

    // The player leaves: its network-instantiated objects are destroyed; a new master is announced.
    public static void RemovePlayer(PhotonPlayer player)
    {
        Room room = CurrentRoom();
        if (player == null || player.IsLocal || !room.players.Contains(player)) throw new System.InvalidOperationException("not another player of this room: " + player);
        PhotonPlayer master = room.Remove(player);
        // Every view owned by the leaver is destroyed, whatever the room's CleanupCacheOnLeave
        // option; PUN destroys them only when that option is on and keeps them when it is off.
        PhotonNetwork.Post(() =>
        {
            foreach (GameObject go in EngineHost.SceneObjects().ToList())
            {
                PhotonView view = go.GetComponent<PhotonView>();
                if (view != null && view.ownerId == player.ID) UnityEngine.Object.Destroy(go);
            }
            EngineHost.Broadcast("OnPhotonPlayerDisconnected", player);
            if (master != null) EngineHost.Broadcast("OnMasterClientSwitched", master);
        });
    }

    public static void SetPlayerProperties(PhotonPlayer player, Hashtable props)
    {
        player.SetCustomProperties(props);
    }

    public static void SetRoomProperties(Hashtable props)
    {
        CurrentRoom().SetCustomProperties(props);
    }

    public static void Rpc(PhotonPlayer from, int viewID, string method, params object[] args)
    {
        PhotonNetwork.Post(() =>
        {
            PhotonView view = PhotonNetwork.FindView(viewID);
            if (view == null) Debug.LogWarning("PhotonServer.Rpc: no view " + viewID + " for " + method);
            else PhotonNetwork.ExecuteRpc(view, method, args ?? new object[0], from);
        });
    }

    public static GameObject Instantiate(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
    {
        return PhotonNetwork.InstantiateFor(owner, prefabName, position, rotation);
    }

    public static void Serialize(PhotonPlayer from, int viewID, params object[] values)
    {
        PhotonNetwork.Post(() =>
        {
            PhotonView view = PhotonNetwork.FindView(viewID);
            if (view == null) Debug.LogWarning("PhotonServer.Serialize: no view " + viewID);
            else PhotonNetwork.CallObserved(view, new PhotonStream(false, values), from);
        });
    }

    public static PhotonView FindView(int viewID)
    {
        return PhotonNetwork.FindView(viewID);
    }

    public static PhotonPlayer FindPlayer(int id)
    {
        return PhotonPlayer.Find(id);
    }

    public static PhotonPlayer FindPlayer(string nickName)
    {
        return PhotonNetwork.playerList.FirstOrDefault(p => p.NickName == nickName);
    }

    internal static Room FindRoom(string name)
    {
        return rooms.FirstOrDefault(r => r.Name == name);
    }

    internal static void Record(PhotonTargets target, PhotonPlayer to, int viewID, string method, object[] args)
    {
        sent.Add(new Message { Target = target, To = to, ViewID = viewID, Method = method, Args = args });
    }

    private static Room CurrentRoom()
    {
        if (PhotonNetwork.room == null) throw new System.InvalidOperationException("the local client is in no room");
        return PhotonNetwork.room;
    }
}
