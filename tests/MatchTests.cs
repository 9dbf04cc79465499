/*
 * Drives multiplayer matches through scripted `Run` commands and checks the results in UI state,
 * player and room custom properties, and the messages recorded in `PhotonServer.Sent`. Other
 * players are simulated with "peer" commands that join a team, spawn, set properties or send RPCs
 * to a view ID, so the local client reacts as if another client had acted. The helpers build on
 * each other: `PlayRed` runs `EnterMatch` and then spawns, `SpawnPeer` looks up its proxy only
 * after the spawn command, and `Kill` needs a victim that already exists. Timed waits let
 * countdowns, respawn delays and network updates move forward between steps.
 */
using System.Globalization;
using System.Linq;
using OneShotMP;
using UnityEngine;
using Xunit;

public class MatchTests : GameTest
{
    // As a guest, connected, in a new match for 4 that this client hosts, on the team selection page.
    static void EnterMatch()
    {
        LobbyTests.Connect();
        Run("call MultiplayerPage OpenSubpage 2");
        Run("call CreateMatch CreateMatch");
        Run("wait 1");
        Run("call LoadingPage Continue");
    }

    static GameObject PlayRed()
    {
        EnterMatch();
        // Team 1 is the red side, as its name here and the scoring tests show. Picking a team with
        // room opens `SpawnPage`, so `Spawn` must come after it.
        Run("call TeamSelectionPage PickTeam 1");
        Run("call SpawnPage Spawn");
        return PlayerOf(PhotonNetwork.player);
    }

    static GameObject PlayerOf(PhotonPlayer owner)
    {
        // Returns the first scene object that has a `PlayerController` and whose `PhotonView` is
        // owned by the given player. `First` throws when no such object exists, so this only works
        // after that player has spawned.
        return EngineHost.SceneObjects().First(go => go.GetComponent<PlayerController>() != null && go.GetComponent<PhotonView>().ownerId == owner.ID);
    }

    static PhotonPlayer Peer(string nick)
    {
        return PhotonServer.FindPlayer(nick);
    }

    static object Prop(string nick, string key)
    {
        return Peer(nick).CustomProperties[key];
    }

    static Transform Model(GameObject player)
    {
        // `myTransform` is the transform the tests move, place at spawn points and read the
        // `Animator` and `CharacterInfo` from, rather than the root object's own transform.
        return player.GetComponent<PlayerController>().myTransform;
    }

    static Animator Anim(GameObject player)
    {
        return Model(player).GetComponent<Animator>();
    }

    static int Sent(string method)
    {
        // Counts every recorded message with that method name since the test began, so the count
        // builds up over the test. `SpawnAndRespawnAtTeamPoint` depends on this when it expects
        // `Instantiate` to still be at 1 after a respawn.
        return PhotonServer.Sent.Count(m => m.Method == method);
    }

    // A blue peer spawns at the point and sends its state (rifle, standing, alive), as its client would.
    static GameObject SpawnPeer(string nick, Vector3 at)
    {
        // The trailing 2 puts the peer on the blue team.
        Run("peer join " + nick + " 2");
        // `InvariantCulture` keeps a decimal point in the coordinates whatever the machine's
        // locale. For example, 0.5 is written as "0.5" and not "0,5", which would break how the
        // command splits its numbers.
        Run(string.Format(CultureInfo.InvariantCulture, "peer spawn {0} {1} {2} {3}", nick, at.x, at.y, at.z));
        GameObject proxy = PlayerOf(Peer(nick));
        // The RPC goes to the proxy's own view ID, so the state reaches that object and not some
        // other view.
        Run("peer rpc " + nick + " " + proxy.GetComponent<PhotonView>().viewID + " InitializeState 0 0 0 0 0 1 false false");
        return proxy;
    }

    // The peer hits the victim twice for 60 of its 100.
    static void Kill(string nick, GameObject victim)
    {
        for (int i = 0; i < 2; i++)
        {
            // Each RPC names the peer's ID as the source of 60 damage. Two calls add up to 120,
            // which passes the victim's 100, so the second hit kills and the kill is credited to
            // that peer.
            Run("peer rpc " + nick + " " + victim.GetComponent<PhotonView>().viewID + " MasterDamage " + Peer(nick).ID + " 60");
        }
    }

    [Fact]
    public void JoiningClientAsksMasterThenSelectsTeam()
    {
        LobbyTests.Connect();
        Run("peer room Hosted 6");
        Run("call MultiplayerPage JoinRandomMatch 1");
        Run("wait 1");
        // Joining a random match must ask the master client first: `ValidateMatch` goes to
        // `PhotonTargets.MasterClient` with the local player's ID as its first argument.
        Assert.Contains(PhotonServer.Sent, m => m.Method == "ValidateMatch" && m.Target == PhotonTargets.MasterClient && (int)m.Args[0] == PhotonNetwork.player.ID);

        Run("call LoadingPage Continue");
        // Continuing before the master answers leaves the loading page on its waiting state.
        Assert.True(Active("LoadingPage/Waiting"));
        // The host peer's `JoinMatch` RPC on view 1 is the master's answer. The 1.2 s wait then
        // lets team selection appear.
        Run("peer rpc HostedHost 1 JoinMatch");
        Run("wait 1.2");
        Assert.True(Active("TeamSelectionPage/Selection"));

        // A master between two matches answers WaitForMatch.
        Run("peer rpc HostedHost 1 WaitForMatch");
        // `WaitForMatch` replaces team selection with `MatchWaitPage`.
        Assert.True(Active("MatchWaitPage"));
        Assert.False(Active("TeamSelectionPage"));
    }

    [Fact]
    public void PickTeamSetsTeamOrComesBackWhenFull()
    {
        EnterMatch();
        Run("peer join Ann 1");
        Run("peer join Ben 1");
        Run("wait 1");
        // Two red peers fill red in a match for 4, so each side holds two players.
        Assert.Equal("( 2 / 2 )", Text("RedCount"));
        Assert.Equal("( 0 / 2 )", Text("BlueCount"));

        // Picking a full red side keeps the selection open and leaves the Team property at 0.
        Run("call TeamSelectionPage PickTeam 1");
        Assert.True(Active("TeamSelectionPage/Selection"));
        Assert.Equal((byte)0, PhotonNetwork.player.CustomProperties["Team"]);

        Run("wait 3");
        // Blue still has room, so Team becomes 2 and the spawn page takes over.
        Run("call TeamSelectionPage PickTeam 2");
        Assert.Equal((byte)2, PhotonNetwork.player.CustomProperties["Team"]);
        Assert.True(Active("SpawnPage"));
        Assert.False(Active("TeamSelectionPage"));
    }

    [Fact]
    public void SpawnAndRespawnAtTeamPoint()
    {
        GameObject player = PlayRed();
        Assert.Equal(1, Sent("Instantiate"));
        Assert.True(Active("GamePlayMenu"));
        // After spawning, the camera rig sits exactly at the character's `cameraTransform`.
        Assert.Equal(Model(player).GetComponent<CharacterInfo>().cameraTransform.position, GameHost.Find("CameraRig").transform.position);

        // Walks off the spawn point, then Bob kills him.
        Run("axis Vertical 1");
        Run("wait 0.5");
        Run("axis Vertical 0");
        Run("peer join Bob 2");
        Kill("Bob", player);
        // Respawn timing: the spawn page is still hidden 4 s after the death and appears by 5.2 s.
        Run("wait 4");
        Assert.False(Active("SpawnPage"));
        Run("wait 1.2");
        Assert.True(Active("SpawnPage"));

        Run("call SpawnPage Spawn");
        Assert.True(Active("GamePlayMenu"));
        // `Instantiate` stays at 1 after the respawn, and `Model(player)` still works on the
        // object from the first spawn, so the respawn reuses that object.
        Assert.Equal(1, Sent("Instantiate"));
        Vector3 at = Model(player).position;
        // `GetComponentsInChildren` also returns the `RedSpawns` parent itself, so the name filter
        // leaves only the points. The player must be within 0.01 of one of them, not at the spot
        // it walked to.
        Assert.Contains(GameHost.Find("RedSpawns").GetComponentsInChildren<Transform>(), t => t.name != "RedSpawns" && Vector3.Distance(t.position, at) < 0.01f);
        // The respawn is announced to others as an `OnEvent` message carrying the `Revive` code.
        Assert.Contains(PhotonServer.Sent, m => m.Method == "OnEvent" && (byte)m.Args[0] == (byte)PlayerNetworkEvents.Revive);
    }

    [Fact]
    public void MovesAimsCrouchesWithCameraFollowing()
    {
        GameObject player = PlayRed();
        Vector3 start = Model(player).position;
        Run("axis Vertical 1");
        Run("wait 0.5");
        Run("axis Vertical 0");
        // Half a second of full forward input moves the model more than 1 m along +z.
        Assert.True(Model(player).position.z > start.z + 1f);
        // The camera rig follows the model at a fixed offset of 1.6 m up.
        Assert.Equal(Model(player).position + new Vector3(0f, 1.6f, 0f), GameHost.Find("CameraRig").transform.position);

        Run("press Aim");
        Assert.True(Active("Crosshair/Cross"));
        Assert.True(Anim(player).GetBool("Aiming"));
        // Aiming gives the right-arm animator layer full weight.
        Assert.Equal(1f, Anim(player).GetLayerWeight((int)MotionController.CharacterLayer.RightArm));
        Run("press Crouch");
        Assert.True(Anim(player).GetBool("Crouch"));
    }

    [Fact]
    public void FiresReloadsAndSwitchesWeapons()
    {
        PlayRed();
        Run("press Fire");
        // One shot takes the magazine from 30 to 29.
        Assert.Equal("29", Text("Ammo/Current"));
        Run("wait 0.2");
        // The bullet's hit effect appears past z = 19 within 0.2 s.
        Assert.Contains(EngineHost.SceneObjects(), go => go.name.StartsWith("BulletHit") && go.transform.position.z > 19f);

        Run("press Reload");
        // The 2.6 s wait covers the reload before the magazine and reserve are read.
        Run("wait 2.6");
        Assert.Equal("30", Text("Ammo/Current"));
        Assert.Equal("119", Text("Ammo/Max"));

        // Tapping the selector switches to the second weapon and shows its own counts, 12 and 48.
        Run("call SlideSelector Tap");
        Assert.True(Active("Selector/Icon2"));
        Assert.Equal("12", Text("Ammo/Current"));
        Assert.Equal("48", Text("Ammo/Max"));
    }

    [Fact]
    public void ShootingProxyKillsAndScores()
    {
        GameObject player = PlayRed();
        // The camera looks along +z from 0.5 m right of the player at 1.6 m: Bob's body stands in that line.
        Vector3 at = Model(player).position;
        // The offsets match the camera line given above: 0.5 m right and 8 m ahead, with the body
        // raised 0.3 m so the ray meets it.
        GameObject bob = SpawnPeer("Bob", new Vector3(at.x + 0.5f, 0.3f, at.z + 8f));
        // Fires at most 20 times and stops as soon as Bob is dead. The asserts below then fail if
        // 20 shots were not enough.
        for (int i = 0; i < 20 && !bob.GetComponent<DamageReceiver>().isDead; i++)
        {
            Run("press Fire");
        }

        Assert.True(Active("Crosshair/Hitmarker"));
        Assert.True(bob.GetComponent<DamageReceiver>().isDead);
        // One kill gives the shooter 1 kill and 1 score, gives Bob 1 death, adds 1 to red's score,
        // and fills row 0 of the kill feed.
        Assert.Equal((byte)1, PhotonNetwork.player.CustomProperties["Kills"]);
        Assert.Equal((byte)1, PhotonNetwork.player.CustomProperties["Score"]);
        Assert.Equal((byte)1, Prop("Bob", "Deaths"));
        Assert.Equal("1", Text("GamePlayMenu/RedScore"));
        Assert.Equal(PhotonNetwork.player.NickName, Text("Kill0/Killer"));
        Assert.Equal("Bob", Text("Kill0/Dead"));
        // Bob's own client is told of his death with a `Die` message addressed to him.
        Assert.Contains(PhotonServer.Sent, m => m.Method == "Die" && m.To == Peer("Bob"));
    }

    [Fact]
    public void RemotePlayerFollowsItsEvents()
    {
        PlayRed();
        GameObject bob = SpawnPeer("Bob", new Vector3(0f, 0f, 8f));
        int view = bob.GetComponent<PhotonView>().viewID;
        NetworkPlayer net = bob.GetComponent<NetworkPlayer>();
        MecanimHashHandler hashes = Manager<MecanimHashHandler>.GetInstance();
        // Seeing Bob's proxy makes the local client send `getState` to Bob, and the proxy already
        // holds a weapon.
        Assert.Contains(PhotonServer.Sent, m => m.Method == "getState" && m.To == Peer("Bob"));
        Assert.NotNull(bob.GetComponentInChildren<WeaponObject>());

        // Each `OnEvent` RPC below is followed by the animator or component state it must produce
        // on the proxy.
        Run("peer rpc Bob " + view + " OnEvent 12 true");
        Assert.True(Anim(bob).GetBool("Aiming"));
        Run("peer rpc Bob " + view + " OnEvent 10 [0]");
        Assert.True(Anim(bob).GetBool("Crouch"));
        Run("peer rpc Bob " + view + " OnEvent 15");
        Assert.Equal(hashes.Fire(WeaponObject.FireType.Rifle), Anim(bob).GetCurrentAnimatorStateInfo(5).shortNameHash);
        Run("peer rpc Bob " + view + " OnEvent 17");
        Assert.Equal(hashes.Reload(WeaponObject.FireType.Rifle), Anim(bob).GetCurrentAnimatorStateInfo(4).shortNameHash);
        Run("peer rpc Bob " + view + " OnEvent 18 [1]");
        Assert.Equal(1, bob.GetComponent<PlayerInventory>().currIndex);
        Run("peer rpc Bob " + view + " OnEvent 20");
        Assert.True(net.isDead);
        // This event carries a position, and the revived proxy is placed exactly at 2,0,8.
        Run("peer rpc Bob " + view + " OnEvent 21 2,0,8");
        Assert.False(net.isDead);
        Assert.Equal(new Vector3(2f, 0f, 8f), Model(bob).position);

        Vector3 local = Model(bob).localPosition;
        // A serialized update 2 m further along z only has to move the proxy more than 0.5 m in
        // 0.2 s, not all the way.
        PhotonServer.Serialize(Peer("Bob"), view, local + new Vector3(0f, 0f, 2f), 0f, (byte)2, 0f);
        Run("wait 0.2");
        Assert.True(Model(bob).localPosition.z > local.z + 0.5f);

        // Ann's copy, whose state has not come yet, leaves the local melee button alone.
        Run("peer join Ann 2");
        Run("peer spawn Ann 0 0 4");
        // `Run` returns the command's output, and it must not report an exception.
        Assert.DoesNotContain("Exception", Run("press Fire1"));
    }

    [Fact]
    public void ChatShowsInFeedAndEmptyIsNotSent()
    {
        PlayRed();
        Run("call GamePlayMenu FocusOnChat");
        Assert.True(Get<UnityEngine.UI.InputField>("ChatInput").isFocused);
        // Sending with an empty input sends no `Chat` message.
        Run("call GamePlayMenu SendChat");
        Assert.Equal(0, Sent("Chat"));

        Run("type ChatInput hello all");
        Run("call GamePlayMenu SendChat");
        Assert.Equal(1, Sent("Chat"));
        // Chat rows reuse the kill feed's Killer and Dead fields for the sender and the text. The
        // input is cleared after sending.
        Assert.Equal(PhotonNetwork.player.NickName + " : ", Text("Chat0/Killer"));
        Assert.Equal("hello all", Text("Chat0/Dead"));
        Assert.Equal(string.Empty, Get<UnityEngine.UI.InputField>("ChatInput").text);
    }

    [Fact]
    public void ScoreBoardRowsByKills()
    {
        PlayRed();
        Run("peer join Ann 1");
        // Ann's 3 kills put her in red row 0, above the local player, who has none. With one blue
        // player there is no `Blue1` row.
        Run("peer props Ann Kills 3");
        Run("peer join Bob 2");
        Run("call GamePlayMenu OpenScoreBoard");
        Assert.Equal("Ann", Text("Red0/Name"));
        Assert.Equal("3", Text("Red0/Kills"));
        Assert.Equal(PhotonNetwork.player.NickName, Text("Red1/Name"));
        Assert.True(Active("Red1/You"));
        Assert.Equal("Bob", Text("Blue0/Name"));
        Assert.False(Active("Blue1"));

        Run("call ScoreBoardPage Exit");
        Assert.True(Active("GamePlayMenu"));
        Assert.False(Active("ScoreBoardPage"));
    }

    [Fact]
    public void ClockRunsOutThenMatchRestarts()
    {
        PlayRed();
        string seconds = Text("Seconds");
        // A new match's clock starts with 8 in the minutes field, and the seconds field reads as a
        // colon and two digits from 00 to 59.
        Assert.Equal("8", Text("Minutes"));
        Assert.Matches("^:[0-5][0-9]$", seconds);
        Run("wait 1");
        Assert.NotEqual(seconds, Text("Seconds"));

        MatchNetworkManager match = MatchNetworkManager.GetInstance();
        // Cutting `MatchLength` to 1 runs the clock out within a second. Game over resets the
        // local Team to 0.
        match.MatchLength = 1;
        Run("wait 1");
        Assert.True(Active("GameOverPage"));
        Assert.Equal((byte)0, PhotonNetwork.player.CustomProperties["Team"]);

        // `MatchLength` is raised again before the restart so the next match does not end at once.
        // After 5 s, team selection is back.
        match.MatchLength = 500;
        Run("wait 5");
        Assert.True(Active("TeamSelectionPage/Selection"));
        Assert.False(Active("GameOverPage"));
    }

    [Fact]
    public void PauseMenuSettingsReachCameraRig()
    {
        PlayRed();
        Run("call GamePlayMenu Pause 1");
        Assert.True(Active("GamePlayMenu/Pause"));
        Assert.Equal("ON", Text("Pause/Sound"));
        Run("call GamePlayMenu ToggleSound");
        Assert.Equal("OFF", Text("Pause/Sound"));
        // `ToogleMusic` is the method's name as the menu exposes it.
        Run("call GamePlayMenu ToogleMusic");
        Assert.Equal("OFF", Text("Pause/Music"));

        Run("set Pause/Sensitivity 0.4");
        Run("call GamePlayMenu SetSensitivity");
        Run("set Pause/CameraEffect 2");
        Run("call GamePlayMenu SetCameraEffect");
        CameraRig rig = CameraRig.GetInstance();
        // The pause menu's sensitivity and camera effect reach the `CameraRig` instance, and the
        // label shows the sensitivity as "0.4".
        Assert.Equal(0.4f, rig.sensitivity);
        Assert.Equal("0.4", Text("Pause/SensitivityValue"));
        Assert.Equal(2, rig.effect);

        Run("call GamePlayMenu Pause 0");
        Assert.False(Active("GamePlayMenu/Pause"));
    }

    [Fact]
    public void LeaveGameBackToMainPageLoggedIn()
    {
        PlayRed();
        string nick = PhotonNetwork.player.NickName;
        Run("call GamePlayMenu LeaveGame");
        Run("wait 1");
        // Leaving the game disconnects and returns to the main page with the same name and 5000
        // coins, the amount a guest is shown in the menu tests.
        Assert.False(PhotonNetwork.connected);
        Assert.True(Active("MainMenu/MainPage"));
        Assert.Equal(nick, Text("MainPage/UserName"));
        Assert.Equal("5000", Text("MainPage/Coins"));
    }

    [Fact]
    public void PrototypeJoinsOrCreatesItsRoom()
    {
        // `Setup` with the extra argument 4 starts directly in a room rather than the menu. It
        // must join or create room "asd" with 6 places in TDM and mark it set up.
        GameHost.Setup(dataFolder, 4);
        Run("wait 0.5");
        Assert.Equal("asd", PhotonNetwork.room.Name);
        Assert.Equal(6, PhotonNetwork.room.MaxPlayers);
        Assert.Equal((byte)GameMode.TDM, PhotonNetwork.room.CustomProperties["GameMode"]);
        Assert.StartsWith("localPlayer", PhotonNetwork.playerName);
        Assert.True(MatchNetworkManager.GetInstance().isReady);
        Assert.Equal(true, PhotonNetwork.room.CustomProperties["GameSetup"]);
    }

    [Fact]
    public void MeleeHitPushesZombieInSensor()
    {
        GameHost.Setup(dataFolder, 4);
        Run("wait 3");
        Run("call TeamSelectionPage PickTeam 1");
        Run("call SpawnPage Spawn");
        GameObject player = PlayerOf(PhotonNetwork.player);
        // `Single` requires exactly one `ZombieAI` inside the player's trigger sensor at spawn.
        ZombieAI zombie = player.GetComponentInChildren<SensorToolkit.TriggerSensor>().GetDetectedComponent<ZombieAI>().Single();
        Vector3 start = zombie.transform.position;

        // A Combat ability hits the zombie once within a second and pushes it `pushDistance` along
        // the model's forward direction. The controller then returns to `Locomotive`.
        Run("call Player(Clone) SetAbility Combat");
        Run("wait 1");
        Assert.Equal(1, zombie.hitCount);
        Assert.Equal(start + Model(player).forward * zombie.pushDistance, zombie.transform.position);
        Assert.Equal(PlayerController.AbilityType.Locomotive, player.GetComponent<PlayerController>().getCurrentAbility());
    }

    [Fact]
    public void MasterAdmitsPeerAutoPicksSmallerTeamRefusesFullTeam()
    {
        EnterMatch();
        // Ann and Ben join with no team, and Cal joins red, so red has 1 player and blue 0 before
        // anyone asks for a team.
        Run("peer join Ann");
        Run("peer join Ben");
        Run("peer join Cal 1");
        Run("peer rpc Ann 1 ValidateMatch " + Peer("Ann").ID);
        Assert.Contains(PhotonServer.Sent, m => m.Method == "JoinMatch" && m.To == Peer("Ann"));
        // `PlayerSetup` with 0 lets the master choose. Ann goes to blue, the smaller side. With
        // one player on each side, Ben also gets blue.
        Run("peer rpc Ann 1 PlayerSetup " + Peer("Ann").ID + " 0");
        Assert.Equal((byte)Team.Blue, Prop("Ann", "Team"));
        Run("peer rpc Ben 1 PlayerSetup " + Peer("Ben").ID + " 0");
        Assert.Equal((byte)Team.Blue, Prop("Ben", "Team"));

        // The local pick of 0 gives red, which has 1 player against blue's 2. Red then holds Cal
        // and the local player, 2 of 2.
        Run("call TeamSelectionPage PickTeam 0");
        Assert.Equal((byte)Team.Red, PhotonNetwork.player.CustomProperties["Team"]);
        // Ann asks for red when it is already full: her Team stays blue and she is sent
        // `TeamFull`.
        Run("peer rpc Ann 1 PlayerSetup " + Peer("Ann").ID + " 1");
        Assert.Equal((byte)Team.Blue, Prop("Ann", "Team"));
        Assert.Contains(PhotonServer.Sent, m => m.Method == "TeamFull" && m.To == Peer("Ann"));
    }

    [Fact]
    public void KillsAndDeathsAddUpOverTwoKills()
    {
        GameObject player = PlayRed();
        Run("peer join Bob 2");
        Kill("Bob", player);
        // 5.2 s is past the respawn delay, so the spawn page is up before `Spawn` is called.
        Run("wait 5.2");
        Run("call SpawnPage Spawn");
        Kill("Bob", player);

        // Two kills give Bob 2 kills and 2 score, with no deaths. The local player has 2 deaths,
        // and the room's `BlueScore` and its label read 2.
        Assert.Equal((byte)2, Prop("Bob", "Kills"));
        Assert.Equal((byte)2, Prop("Bob", "Score"));
        Assert.Equal((byte)0, Prop("Bob", "Deaths"));
        Assert.Equal((byte)2, PhotonNetwork.player.CustomProperties["Deaths"]);
        Assert.Equal((byte)0, PhotonNetwork.player.CustomProperties["Kills"]);
        Assert.Equal((byte)2, PhotonNetwork.room.CustomProperties["BlueScore"]);
        Assert.Equal("2", Text("GamePlayMenu/BlueScore"));
    }

    [Fact]
    public void GameOverBannerForWinLossAndDraw()
    {
        PlayRed();
        // Red is set ahead before the clock is cut to 1 s, so the local red player's game over
        // shows `Victory` only.
        PhotonServer.SetRoomProperties(new ExitGames.Client.Photon.Hashtable { { "RedScore", (byte)2 } });
        Run("wait 0.1");
        MatchNetworkManager.GetInstance().MatchLength = 1;
        Run("wait 1");
        Assert.True(Active("Victory"));
        Assert.False(Active("Loss") || Active("Draw"));

        // `MatchLength` stays 1, so each 5 s wait runs one more match to its end. Blue ahead gives
        // `Loss`, and the next ending, with no score set after it, shows `Draw`.
        PhotonServer.SetRoomProperties(new ExitGames.Client.Photon.Hashtable { { "BlueScore", (byte)1 } });
        Run("wait 5");
        Assert.True(Active("Loss"));
        Assert.False(Active("Victory") || Active("Draw"));

        Run("wait 5");
        Assert.True(Active("Draw"));
        Assert.False(Active("Victory") || Active("Loss"));
    }
}
