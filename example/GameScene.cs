// The game scene (build index 3) and the loading scene (1), built as Unity would load them: the match's
// network manager, the in-game menu and its pages, spawn points, camera rig, weapon selector, impact
// effects, indicators and a walled ground.
using System.Collections.Generic;
using GameMenuSpace;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Setup registers BuildLoading for scene 1, Build for 3 and BuildPrototype for 4; each only
/// creates objects and fills their fields.
/// </summary>
public static class GameScene
{
    public static void BuildLoading()
    {
        // The whole loading scene is a single root Text that also carries LoadingScene.
        Make.Text(null, "LoadingScene", "Loading...").gameObject.AddComponent<LoadingScene>();
    }

    public static void Build()
    {
        // A scene view: owned by the room (its master client).
        GameObject net = new GameObject("MatchNetworkManager");
        // A fixed viewID, so "peer rpc <nick> 1 <method>" reaches the match manager's [PunRPC]
        // methods.
        net.AddComponent<PhotonView>().viewID = 1;
        // "Player" is the same prefab name that "peer spawn" instantiates.
        net.AddComponent<MatchNetworkManager>().playerPrefab = "Player";

        Menu();
        Spawns();

        CameraRig rig = new GameObject("CameraRig").AddComponent<CameraRig>();
        // MainCamera hangs under Pivot under CameraRig, so its path is CameraRig/Pivot/MainCamera.
        GameObject cam = Make.GO("MainCamera", Make.GO("Pivot", rig.transform).transform);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();

        Selector();

        ImpactManager impacts = new GameObject("ImpactManager").AddComponent<ImpactManager>();
        // Every layer bit is set except Prefabs.IgnoreRaycast's.
        impacts.bulletLayerMask = ~(1 << Prefabs.IgnoreRaycast);
        // Needs the BulletHit prefab registered, which Setup does before any scene loads; the
        // materialEffects list starts empty.
        impacts.defaultEffect = EngineHost.GetPrefab("BulletHit").GetComponent<BulletHitEffect>();
        impacts.materialEffects = new List<ImpactManager.MaterialEffect>();
        new GameObject("IndicatorManager").AddComponent<bl_IndicatorManager>();

        // The ground is 60 by 60 with its top at y = 0; the walls, 5 high with centres at y = 2.5,
        // stand on it at z = 20 and -20. Only north and south are walled.
        Make.Box(null, "Ground", new Vector3(0f, -0.5f, 0f), new Vector3(60f, 1f, 60f));
        Make.Box(null, "NorthWall", new Vector3(0f, 2.5f, 20f), new Vector3(60f, 5f, 1f));
        Make.Box(null, "SouthWall", new Vector3(0f, 2.5f, -20f), new Vector3(60f, 5f, 1f));
    }

    /// <summary>
    /// The prototype scene (4): the managers with a character chosen in the inspector, the game
    /// scene whose match PrototypeNetwork sets up once in its room, and a zombie before each red
    /// spawn point for the melee.
    /// </summary>
    public static void BuildPrototype()
    {
        // Scene 4 starts without the menu, so the managers are built here; selectedIndex 0 picks
        // the first character entry.
        CharacterManager characters = MenuScene.Managers();
        characters.selectedIndex = 0;
        Build();
        // Build's MatchNetworkManager is disabled, leaving the match to PrototypeNetwork;
        // FindObjectOfType relies on Build having made the only one.
        GameObject.FindObjectOfType<MatchNetworkManager>().enabled = false;
        PrototypeNetwork prototype = new GameObject("PrototypeNetwork").AddComponent<PrototypeNetwork>();
        prototype.gameMode = OneShotMP.GameMode.TDM;
        prototype.playerPrefab = "Player";
        // Iterating a Transform visits its direct children, the three red points. Each zombie box
        // is 0.8 ahead and 1 up, so its 2-high box spans y = 0 to 2 over a point at ground level.
        foreach (Transform spawn in GameObject.FindObjectOfType<SpawnManager>().tdm_RedHolder)
        {
            Make.Box(null, "Zombie" + spawn.name, spawn.position + spawn.forward * 0.8f + Vector3.up, new Vector3(0.6f, 2f, 0.6f)).gameObject.AddComponent<ZombieAI>();
        }
    }

    static void Menu()
    {
        GameObject root = new GameObject("GameMenu");
        GameMenu menu = root.AddComponent<GameMenu>();
        Transform t = root.transform;

        // Every page is a child of GameMenu and is listed below against its Pages value.
        LoadingPage loading = Make.Add<LoadingPage>(t, "LoadingPage");
        loading.tuts = Make.Text(loading.transform, "Tutorial", "Move with the stick, aim, fire and swipe to switch guns; tap Continue").gameObject;
        loading.load = Make.Text(loading.transform, "Waiting", "Waiting for the match...").gameObject;

        TeamSelectionPage teams = Make.Add<TeamSelectionPage>(t, "TeamSelectionPage");
        teams.loadingGO = Make.Text(teams.transform, "Joining", "Joining team...").gameObject;
        teams.selectionGO = Make.Text(teams.transform, "Selection", "Pick a team: 0 auto, 1 red, 2 blue").gameObject;
        teams.redCount = Make.Text(teams.selectionGO.transform, "RedCount");
        teams.blueCount = Make.Text(teams.selectionGO.transform, "BlueCount");

        // These two pages are plain Text objects with the page component added.
        MatchWaitPage wait = Make.Text(t, "MatchWaitPage", "A match is on; waiting for the next one").gameObject.AddComponent<MatchWaitPage>();
        SpawnPage spawn = Make.Text(t, "SpawnPage", "Tap Spawn to enter the match").gameObject.AddComponent<SpawnPage>();

        menu.allPageMenu = new List<PageMenu>
        {
            new PageMenu { pageType = Pages.Load_Tut, page = loading },
            new PageMenu { pageType = Pages.TeamSelection, page = teams },
            new PageMenu { pageType = Pages.WaitPage, page = wait },
            new PageMenu { pageType = Pages.SpawnMenu, page = spawn },
            new PageMenu { pageType = Pages.GamePlayMenu, page = GamePlay(t) },
            new PageMenu { pageType = Pages.Scoreboard, page = ScoreBoard(t) },
            new PageMenu { pageType = Pages.GameOver, page = GameOver(t) }
        };

        GameObject crosshair = Make.GO("Crosshair", t);
        crosshair.AddComponent<Animator>();
        // Cross and Hitmarker are Text children of Crosshair, which holds both the Animator and
        // the MotionAnimator.
        menu.crossHair = new CrosshairController
        {
            crosshairGO = Make.Text(crosshair.transform, "Cross", "+").gameObject,
            HitmarkerGO = Make.Text(crosshair.transform, "Hitmarker", "x").gameObject,
            animator = crosshair.AddComponent<MotionAnimator>()
        };
    }

    static Page GamePlay(Transform menu)
    {
        GamePlayMenu page = Make.Add<GamePlayMenu>(menu, "GamePlayMenu");
        Transform t = page.transform;
        page.CF_Rig = Make.GO("CF_Rig", t);
        page.minute = Make.Text(t, "Minutes");
        page.seconds = Make.Text(t, "Seconds");
        page.redScoreTexts = new List<Text> { Make.Text(t, "RedScore") };
        page.blueScoreTexts = new List<Text> { Make.Text(t, "BlueScore") };
        page.chatInput = Make.Add<InputField>(t, "ChatInput");

        MessageFeed feed = Make.Add<MessageFeed>(t, "Feed");
        page.mFeed = feed;
        feed.redColor = Color.red;
        feed.blueColor = Color.blue;
        feed.killFeedUI = new List<KillFeedWidget>();
        feed.chatFeedUI = new List<KillFeedWidget>();
        // Rows are added alternately, so Feed's children run Kill0, Chat0, Kill1, Chat1, up to
        // Kill4, Chat4.
        for (int i = 0; i < 5; i++)
        {
            feed.killFeedUI.Add(FeedRow(feed.transform, "Kill" + i));
            feed.chatFeedUI.Add(FeedRow(feed.transform, "Chat" + i));
        }

        page.pauseGO = Make.Text(t, "Pause", "Paused").gameObject;
        Transform p = page.pauseGO.transform;
        // The sound, music, sensitivity and camera effect controls sit under Pause, so Show prints
        // them only while Pause is active.
        page.soundText = Make.Text(p, "Sound");
        page.musicText = Make.Text(p, "Music");
        page.sensitivitySlider = Make.Add<Slider>(p, "Sensitivity");
        page.sensitivityText = Make.Text(p, "SensitivityValue");
        page.camEffect = Make.Add<Dropdown>(p, "CameraEffect");
        return page;
    }

    static KillFeedWidget FeedRow(Transform feed, string name)
    {
        KillFeedWidget row = Make.Add<KillFeedWidget>(feed, name);
        // The CanvasGroup goes on the row itself, beside the KillFeedWidget.
        row._canvas = row.gameObject.AddComponent<CanvasGroup>();
        row.killerText = Make.Text(row.transform, "Killer");
        row.deadText = Make.Text(row.transform, "Dead");
        row.wepImage = Make.Add<Image>(row.transform, "Weapon");
        return row;
    }

    static Page ScoreBoard(Transform menu)
    {
        ScoreBoardPage page = Make.Add<ScoreBoardPage>(menu, "ScoreBoardPage");
        // The TDM board starts inactive, and with it every score row beneath.
        page.tdm_scoreBoard = Make.Inactive(Make.GO("TDMBoard", page.transform));
        Transform board = page.tdm_scoreBoard.transform;
        page.redScore = Make.Text(board, "RedTeamScore");
        page.blueScore = Make.Text(board, "BlueTeamScore");
        page.redPlayerHolder = Make.GO("RedPlayers", board).transform;
        page.bluePlayerHolder = Make.GO("BluePlayers", board).transform;
        // Five rows per team, Red0 to Red4 and Blue0 to Blue4.
        for (int i = 0; i < 5; i++)
        {
            ScoreRow(page.redPlayerHolder, "Red" + i);
            ScoreRow(page.bluePlayerHolder, "Blue" + i);
        }
        return page;
    }

    static void ScoreRow(Transform holder, string name)
    {
        PlayerBoard row = Make.Add<PlayerBoard>(holder, name);
        row.playerName = Make.Text(row.transform, "Name");
        row.kills = Make.Text(row.transform, "Kills");
        row.deaths = Make.Text(row.transform, "Deaths");
        row.isOwnerGO = Make.Text(row.transform, "You", "(you)").gameObject;
        // Each row is left inactive once its texts are wired.
        row.gameObject.SetActive(false);
    }

    static Page GameOver(Transform menu)
    {
        GameOverPage page = Make.Add<GameOverPage>(menu, "GameOverPage");
        // winnerGO indices: 0 victory, 1 loss, 2 draw; all three start inactive.
        page.winnerGO = new[]
        {
            Make.Inactive(Make.Text(page.transform, "Victory", "Victory!").gameObject),
            Make.Inactive(Make.Text(page.transform, "Loss", "Defeat").gameObject),
            Make.Inactive(Make.Text(page.transform, "Draw", "Draw").gameObject)
        };
        return page;
    }

    /// <summary>
    /// Three spawn points a holder: red at the south end facing north, blue at the north end facing south.
    /// </summary>
    static void Spawns()
    {
        SpawnManager spawns = new GameObject("SpawnManager").AddComponent<SpawnManager>();
        // The FFA points lie on the line z = 0, between red at -8 and blue at 8, facing heading
        // 90.
        spawns.ffa_spawnHolder = SpawnPoints(spawns.transform, "FFASpawns", 0f, 90f);
        spawns.tdm_RedHolder = SpawnPoints(spawns.transform, "RedSpawns", -8f, 0f);
        spawns.tdm_BlueHolder = SpawnPoints(spawns.transform, "BlueSpawns", 8f, 180f);
    }

    static Transform SpawnPoints(Transform parent, string name, float z, float heading)
    {
        Transform holder = Make.GO(name, parent).transform;
        for (int i = 0; i < 3; i++)
        {
            // i = 0, 1, 2 gives x = -4, 0 and 4 on the holder's line, each turned about the y
            // axis; names follow the holder, e.g. RedSpawns0.
            Make.GO(name + i, holder, (i - 1) * 4f, 0f, z).transform.localRotation = Quaternion.Euler(0f, heading, 0f);
        }
        return holder;
    }

    /// <summary>
    /// The weapon selector: icon 0 melee, 1 the primary, 2 the secondary gun; the ammo counter.
    /// </summary>
    static void Selector()
    {
        SlideSelector selector = new GameObject("SlideSelector").AddComponent<SlideSelector>();
        Transform t = selector.transform;
        selector.selector = SelectorWidget(t, "Selector");
        selector.background = SelectorWidget(t, "Background");
        // The ammo counter starts inactive, its two texts beneath it.
        selector.ammoGO = Make.Inactive(Make.GO("Ammo", t));
        selector.currAmmo = Make.Text(selector.ammoGO.transform, "Current");
        selector.maxAmmo = Make.Text(selector.ammoGO.transform, "Max");
        // One sprite for each icon index 0 to 2.
        selector.selectorGO = new[] { new Sprite(), new Sprite(), new Sprite() };
    }

    static SlideSelectorWidget SelectorWidget(Transform parent, string name)
    {
        GameObject go = Make.GO(name, parent);
        go.AddComponent<RectTransform>();
        go.AddComponent<CanvasGroup>();
        SlideSelectorWidget widget = go.AddComponent<SlideSelectorWidget>();
        string[] labels = { "Melee", "Primary", "Secondary" };
        widget.icon = new GameObject[labels.Length];
        for (int i = 0; i < labels.Length; i++)
        {
            // Each icon is a Text named by slot with an Image added, left inactive; the array
            // index follows labels.
            Text icon = Make.Text(go.transform, "Icon" + i, labels[i]);
            icon.gameObject.AddComponent<Image>();
            widget.icon[i] = Make.Inactive(icon.gameObject);
        }
        return widget;
    }
}
