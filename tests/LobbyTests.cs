/*
 * Drives the multiplayer lobby through GameHost script lines (call, wait, type, set, peer) and
 * checks which pages and popups become active, their texts, and the Photon state that results.
 * Connect logs in as a guest, opens the multiplayer page and picks a region; each test starts from
 * there. The peer room lines add rooms before the lobby is searched or listed; their options
 * closed and full change how the room can be joined.
 */
using System;
using Xunit;

public class LobbyTests : GameTest
{
    /// <summary>
    /// The 1.5 second wait lets the guest login finish before the main menu opens page 2, the
    /// multiplayer page the asserts below look at.
    /// </summary>
    internal static void Connect(int region = 0)
    {
        Run("call HomePage PlayAsGuest");
        Run("wait 1.5");
        Run("call MainMenu OpenPage 2");
        Run("call MultiplayerPage SelectRegion " + region);
    }

    [Fact]
    public void RegionSelectOpensLobbyMenu()
    {
        Connect();
        // A region pick that connects swaps the region chooser for the lobby menu and closes the
        // loading popup.
        Assert.True(Active("MultiplayerPage/Menu"));
        Assert.False(Active("MultiplayerPage/Region"));
        Assert.False(Active("LoadingPopUp"));
        Assert.Equal(ClientState.JoinedLobby, PhotonNetwork.connectionStateDetailed);

        // A second manager waking leaves the first in place; switching region waits for the disconnect.
        PhotonNetworkManager manager = PhotonNetworkManager.GetInstance();
        new UnityEngine.GameObject("Another").AddComponent<PhotonNetworkManager>();
        Assert.Same(manager, PhotonNetworkManager.GetInstance());
        Run("call MultiplayerPage SelectRegion 1");
        Run("wait 0.5");
        // Region 1 maps to the us cloud region, and the client ends up back in the lobby.
        Assert.Equal(CloudRegionCode.us, PhotonNetwork.networkingPeer.CloudRegion);
        Assert.Equal(ClientState.JoinedLobby, PhotonNetwork.connectionStateDetailed);
        Assert.False(Active("LoadingPopUp"));

        // With the server offline, a region pick returns to the region chooser and shows the
        // connection error instead of the menu.
        PhotonServer.Online = false;
        Run("call MultiplayerPage SelectRegion 0");
        Assert.True(Active("MultiplayerPage/Region"));
        Assert.False(Active("MultiplayerPage/Menu"));
        Assert.Equal("Cannot connect to server", Text("MessagePopUp"));
    }

    [Fact]
    public void CreateMatchLoadsGameSceneAsRoomMaster()
    {
        Connect();
        Run("call MultiplayerPage OpenSubpage 2");
        string name = Get<UnityEngine.UI.InputField>("RoomName").text;
        // The proposed name is "Guest" with digits, then "'s Room" and exactly four digits.
        Assert.Matches("^Guest\\d+'s Room\\d{4}$", name);
        Run("call CreateMatch CreateMatch");
        Run("wait 1");

        Room room = PhotonNetwork.room;
        Assert.Equal(name, room.Name);
        // The creator becomes master client; the setup flag, a start time stored as a double and
        // both team scores as byte 0 are written to the room's custom properties.
        Assert.Equal(4, room.MaxPlayers);
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.True(Active("LoadingPage/Tutorial"));
        Assert.Equal(true, room.CustomProperties["GameSetup"]);
        Assert.IsType<double>(room.CustomProperties["GameStart"]);
        Assert.Equal((byte)0, room.CustomProperties["RedScore"]);
        Assert.Equal((byte)0, room.CustomProperties["BlueScore"]);
    }

    [Fact]
    public void TakenRoomNameShowsPopup()
    {
        Connect();
        // Adds a room named Taken with 4 places, so creating a match with the same name must fail.
        Run("peer room Taken 4");
        Run("call MultiplayerPage OpenSubpage 2");
        Run("type RoomName Taken");
        Run("call CreateMatch CreateMatch");
        Assert.Equal("Match name already exist, try a different Match name", Text("MessagePopUp"));
        // The failed create leaves the client in no room.
        Assert.Null(PhotonNetwork.room);

        // Another name, with free for all picked in the mode dropdown.
        Run("type RoomName Free");
        // Dropdown value 0 is free for all, which the created room stores as GameMode byte 0.
        Run("set MatchMode 0");
        Run("call CreateMatch CreateMatch");
        Run("wait 1");
        Assert.Equal((byte)0, PhotonNetwork.room.CustomProperties["GameMode"]);
    }

    [Fact]
    public void JoinRandomMatchEntersOpenRoom()
    {
        Connect();
        Run("call MultiplayerPage JoinRandomMatch 1");
        Assert.Equal("No game found!", Text("MessagePopUp"));

        // The open room is a team deathmatch (1): a free-for-all search (0) does not find it.
        Run("peer room Open 6");
        // A peer room counts as team deathmatch (mode 1), so only the search with mode 1 joins it.
        Run("call MultiplayerPage JoinRandomMatch 0");
        Assert.Equal("No game found!", Text("MessagePopUp"));
        Run("call MultiplayerPage JoinRandomMatch 1");
        Run("wait 1");
        Assert.Equal("Open", PhotonNetwork.room.Name);
        // A joiner of an existing room is not master client.
        Assert.False(PhotonNetwork.isMasterClient);
        Assert.True(Active("GameMenu/LoadingPage"));
    }

    [Fact]
    public void MatchListShowsRoomsAndJoins()
    {
        Connect();
        Run("peer room Alpha 4");
        // Closed shows its Full marker in place of Join, and a full room with 2 places shows "2 /
        // 2".
        Run("peer room Closed 6 closed");
        Run("peer room Crowded 2 full");
        Run("call MultiplayerPage OpenSubpage 3");
        Assert.Equal("Alpha", Text("Room0/Name"));
        Assert.Equal("TeamDeathmatch", Text("Room0/Mode"));
        Assert.Equal("1 / 4", Text("Room0/Players"));
        Assert.Equal("m", Text("Room0/Map"));
        Assert.True(Active("Room0/Join"));
        Assert.False(Active("Room0/Full"));
        Assert.True(Active("Room1/Full"));
        Assert.False(Active("Room1/Join"));
        Assert.Equal("2 / 2", Text("Room2/Players"));
        // Only three rooms exist, so the fourth row stays hidden.
        Assert.False(Active("Room3"));

        // Joining a full room shows its popup; joining by a name that is not listed reports that
        // the game does not exist.
        Run("call Room2 Join");
        Assert.Equal("Game is full!", Text("MessagePopUp"));
        Run("call PhotonNetworkManager JoinMatch Gone");
        Assert.Equal("Game does not exist", Text("MessagePopUp"));

        Run("call Room0 Join");
        Run("wait 1");
        Assert.Equal("Alpha", PhotonNetwork.room.Name);
        Assert.True(Active("GameMenu/LoadingPage"));
    }

    [Fact]
    public void ClosePageDisconnectsToMainPage()
    {
        Connect();
        Run("call MultiplayerPage ClosePage");
        Assert.False(PhotonNetwork.connected);
        Assert.True(Active("MainMenu/MainPage"));
        Assert.False(Active("MainMenu/MultiplayerPage"));
    }

    [Fact]
    public void RegionCodesRoundTripAndUnknownFails()
    {
        PhotonNetworkManager manager = PhotonNetworkManager.GetInstance();
        Connect();
        // Every Regions value selects that region and maps to a code with a non-empty region
        // string.
        foreach (Regions region in Enum.GetValues(typeof(Regions)))
        {
            Run("call MultiplayerPage SelectRegion " + (int)region);
            Assert.Equal((int)region, manager.getCurrentRegion());
            Assert.NotEqual(string.Empty, manager.getRegionString(manager.getRegionCode((int)region)));
        }

        // 4 is not a known region: its code is none, the current region becomes -1, and connecting
        // fails with the popup.
        Assert.Equal(CloudRegionCode.none, manager.getRegionCode(4));
        Run("call MultiplayerPage SelectRegion 4");
        Assert.Equal(-1, manager.getCurrentRegion());
        Assert.True(Active("MultiplayerPage/Region"));
        Assert.Equal("Cannot connect to server", Text("MessagePopUp"));
    }
}
