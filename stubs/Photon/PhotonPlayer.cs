// Stand-in for Photon PUN classic: PhotonPlayer, RoomInfo and Room (shared by the client and the in-process server).
using System.Collections.Generic;
using System.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonPlayer
{
    internal PhotonPlayer(bool isLocal, int id, string nickName)
    {
        IsLocal = isLocal;
        ID = id;
        NickName = nickName;
        CustomProperties = new Hashtable();
    }

    public int ID { get; internal set; }
    public string NickName { get; set; }
    public bool IsLocal { get; private set; }
    public Hashtable CustomProperties { get; private set; }

    /// <summary>
    /// Unlike PUN's, this takes no expectedValues or webForward arguments, so every call sets the
    /// values with no compare step.
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null) return;
        Hashtable changed = new Hashtable();
        changed.Merge(propertiesToSet);
        CustomProperties.Merge(changed);
        Room room = PhotonNetwork.room;
        if (room != null && room.players.Contains(this))
        {
            PhotonNetwork.Callback("OnPhotonPlayerPropertiesChanged", (object)new object[] { this, changed });
        }
    }

    public static PhotonPlayer Find(int ID)
    {
        Room room = PhotonNetwork.room;
        return room == null ? null : room.players.FirstOrDefault(p => p.ID == ID);
    }

    public override string ToString()
    {
        return "#" + ID + " '" + NickName + "'";
    }
}

public class RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();

    public string Name { get; internal set; }
    public int MaxPlayers { get; internal set; }
    public bool IsOpen { get; internal set; }
    public bool IsVisible { get; internal set; }
    public Hashtable CustomProperties { get; internal set; }

    public int PlayerCount
    {
        get { return players.Count; }
    }

    internal bool IsFull
    {
        get { return MaxPlayers > 0 && players.Count >= MaxPlayers; }
    }

    public override string ToString()
    {
        return "Room '" + Name + "' " + PlayerCount + "/" + MaxPlayers + (IsOpen ? "" : " closed") + " " + CustomProperties;
    }
}

public class Room : RoomInfo
{
    internal int masterClientId;
    internal int nextPlayerId = 1;

    internal Room(string name, int maxPlayers, bool open, bool visible, Hashtable props)
    {
        Name = name;
        MaxPlayers = maxPlayers;
        IsOpen = open;
        IsVisible = visible;
        CustomProperties = new Hashtable();
        CustomProperties.Merge(props);
    }

    /// <summary>
    /// As with the player version, PUN's expectedValues and webForward arguments are absent here,
    /// so a room property change can never be refused for a stale value.
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null) return;
        Hashtable changed = new Hashtable();
        changed.Merge(propertiesToSet);
        CustomProperties.Merge(changed);
        if (PhotonNetwork.room == this)
        {
            PhotonNetwork.Callback("OnPhotonCustomRoomPropertiesChanged", changed);
        }
    }

    internal PhotonPlayer MasterClient
    {
        get { return players.FirstOrDefault(p => p.ID == masterClientId); }
    }

    internal void Add(PhotonPlayer player)
    {
        player.ID = nextPlayerId++;
        players.Add(player);
        if (players.Count == 1) masterClientId = player.ID;
    }

    // Takes a player out; when it was the master, the lowest ID left becomes the master (returned, else null).
    internal PhotonPlayer Remove(PhotonPlayer player)
    {
        players.Remove(player);
        if (player.ID != masterClientId || players.Count == 0) return null;
        PhotonPlayer master = players.OrderBy(p => p.ID).First();
        masterClientId = master.ID;
        return master;
    }
}
