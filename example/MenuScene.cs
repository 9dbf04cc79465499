// The main menu scene (build index 2, also 0), built as Unity would load it: the persistent managers,
// AuthManager, PhotonNetworkManager and MainMenu with its pages and popups.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Setup registers Build for scene 0 and scene 2, so both build the same main menu.
/// </summary>
public static class MenuScene
{
    public static void Build()
    {
        // The shared managers are created first, ahead of AuthManager and the menu.
        Managers();
        AuthManager auth = new GameObject("AuthManager").AddComponent<AuthManager>();
        // Fixed version and title id strings for AuthManager.
        auth.GameVersion = "0.001";
        auth.TitleId = "EXAMPLE";
        new GameObject("PhotonNetworkManager").AddComponent<PhotonNetworkManager>();

        GameObject root = new GameObject("MainMenu");
        MainMenu menu = root.AddComponent<MainMenu>();
        Transform t = root.transform;
        // Each page is a child of MainMenu, paired through Entry with its MainMenu.Pages value.
        menu.allPlages = new List<MainMenu.PageObject>
        {
            Entry(MainMenu.Pages.HomePage, HomePage(t)),
            Entry(MainMenu.Pages.MainPage, MainPage(t)),
            Entry(MainMenu.Pages.Multiplayer, MultiplayerPage(t)),
            Entry(MainMenu.Pages.Loadout, LoadoutPage(t)),
            Entry(MainMenu.Pages.Settings, SettingPage(t)),
            Entry(MainMenu.Pages.Store, StorePage(t))
        };
        // [0] a message, [1] accept or decline, [2] loading.
        menu.allPopUp = new List<MainMenu.popUpPanel> { PopUp(t, "MessagePopUp"), PopUp(t, "ConfirmPopUp"), PopUp(t, "LoadingPopUp") };
        // Fade is an Animator on its own child object of MainMenu.
        menu.fadeAnimator = Make.Add<Animator>(t, "Fade");
    }

    /// <summary>
    /// One object with every manager the game scene reads too; GameManager keeps it across scenes.
    /// </summary>
    public static CharacterManager Managers()
    {
        // Also called by the prototype scene, which has no menu; returning the CharacterManager
        // lets it set selectedIndex.
        GameObject go = new GameObject("Managers");
        go.AddComponent<GameManager>().isMultiplayer = true;
        go.AddComponent<UserManager>();

        CharacterManager characters = go.AddComponent<CharacterManager>();
        // modelIndex and matIndex are 0 or 1, so characterObject needs two models with two skins
        // each, which the loop gives when Prefabs.ModelNames has at least two names.
        characters.allCharacters = new List<Character>
        {
            NewCharacter("soldier_a", 0, 0), NewCharacter("soldier_b", 0, 1),
            NewCharacter("ranger_a", 1, 0), NewCharacter("ranger_b", 1, 1)
        };
        characters.characterObject = new List<CharacterObject>();
        // One CharacterObject per model name, from the prefab Character0, Character1 and so on,
        // each with two skins to match matIndex.
        for (int i = 0; i < Prefabs.ModelNames.Length; i++)
        {
            characters.characterObject.Add(new CharacterObject
            {
                playerGO = EngineHost.GetPrefab("Character" + i),
                materials = new List<CharacterObject.CharacterMat> { Skin(), Skin() }
            });
        }

        WeaponManager weapons = go.AddComponent<WeaponManager>();
        // Two guns per slot; each id also names the prefabs Gun fetches.
        weapons.primaryWeapons = new List<WeaponInfo> { Gun("Rifle 01", "rifle_01", WeaponType.Rifle), Gun("Rifle 02", "rifle_02", WeaponType.Rifle) };
        weapons.secondaryWeapons = new List<WeaponInfo> { Gun("Pistol 01", "pistol_01", WeaponType.Pistol), Gun("Pistol 02", "pistol_02", WeaponType.Pistol) };
        // Default and selected loadouts start equal, naming the first primary and secondary ids.
        weapons.defaultWeapons = new WeaponSelection { primarySelection = "rifle_01", secondarySelection = "pistol_01" };
        weapons.selectedWeapons = new WeaponSelection { primarySelection = "rifle_01", secondarySelection = "pistol_01" };
        weapons.selectedIndex = new WeaponIndexSelection();

        go.AddComponent<SoundManager>();
        MecanimHashHandler hashes = go.AddComponent<MecanimHashHandler>();
        // The three MecAnim objects are left empty.
        hashes.playerHash = AnimatorStates();
        hashes.vaultAnim = new MecAnim();
        hashes.highVault = new MecAnim();
        hashes.climb = new MecAnim();
        go.AddComponent<LevelManager>();
        return characters;
    }

    static Character NewCharacter(string id, int model, int skin)
    {
        // Only characterID is filled in the data.
        return new Character { data = new CharacterData { characterID = id }, modelIndex = model, matIndex = skin };
    }

    static CharacterObject.CharacterMat Skin()
    {
        return new CharacterObject.CharacterMat { bodyMat = new Material(), beardMat = new Material() };
    }

    static WeaponInfo Gun(string name, string id, WeaponType type)
    {
        // "rifle_01" needs both "rifle_01" and "rifle_01_model" registered as prefabs.
        return new WeaponInfo
        {
            WeaponName = name,
            weaponType = type,
            wepData = new WeaponData { weaponID = id },
            GunData = new gunData(),
            weaponObject = EngineHost.GetPrefab(id),
            weaponGO = EngineHost.GetPrefab(id + "_model"),
            WeaponImage = new Sprite()
        };
    }

    /// <summary>
    /// Every state is named as its field, as the animator controller's states would be.
    /// </summary>
    static PlayerMecanimHash AnimatorStates()
    {
        PlayerMecanimHash hash = new PlayerMecanimHash();
        // GetFields lists the public fields; each MotionAnimationData one gets a new object whose
        // stateName is the field's name.
        foreach (FieldInfo f in typeof(PlayerMecanimHash).GetFields())
        {
            if (f.FieldType == typeof(MotionAnimationData))
            {
                f.SetValue(hash, new MotionAnimationData { stateName = f.Name });
            }
        }
        // Set after the loop, so "Base State" replaces the name the loop gave.
        hash.baseState.stateName = "Base State";
        // List fields are skipped by the loop and named here: two death states, then vault, high
        // vault and climb.
        hash.deathAnims = States("Death Forward", "Death Backward");
        hash.mecAnim = States("Vault", "High Vault", "Climb");
        return hash;
    }

    static List<MotionAnimationData> States(params string[] names)
    {
        List<MotionAnimationData> states = new List<MotionAnimationData>();
        foreach (string name in names)
        {
            states.Add(new MotionAnimationData { stateName = name });
        }
        return states;
    }

    static MainMenu.PageObject Entry(MainMenu.Pages type, Page page)
    {
        return new MainMenu.PageObject { pageType = type, pageObject = page };
    }

    static MainMenu.popUpPanel PopUp(Transform menu, string name)
    {
        // The popup's panel and its message are the same Text object, a direct child of MainMenu.
        Text message = Make.Text(menu, name);
        return new MainMenu.popUpPanel { gameobject = message.gameObject, message = message };
    }

    static Page HomePage(Transform menu)
    {
        HomePage page = Make.Add<HomePage>(menu, "HomePage");
        Transform t = page.transform;
        // The panels are Text objects; input fields and error texts are their children, e.g.
        // MainMenu/HomePage/RegisterPanel/RegUsername.
        page.mainPanel = Make.Text(t, "MainPanel", "Register, log in or play as guest").gameObject;

        page.registerPanel = Make.Text(t, "RegisterPanel", "Register").gameObject;
        Transform r = page.registerPanel.transform;
        page.reg_Username = Make.Add<InputField>(r, "RegUsername");
        page.reg_Password = Make.Add<InputField>(r, "RegPassword");
        page.reg_Email = Make.Add<InputField>(r, "RegEmail");
        page.reg_ErrorMessage = Make.Text(r, "RegError");

        page.loginPanel = Make.Text(t, "LoginPanel", "Log in").gameObject;
        Transform l = page.loginPanel.transform;
        page.log_Username = Make.Add<InputField>(l, "LogUsername");
        page.log_Password = Make.Add<InputField>(l, "LogPassword");
        page.log_ErrorMessage = Make.Text(l, "LogError");

        // The loading panel is a plain object holding only its message.
        page.loadingPanel = Make.GO("LoadingPanel", t);
        page.loadingMessage = Make.Text(page.loadingPanel.transform, "LoadingMessage");
        return page;
    }

    static Page MainPage(Transform menu)
    {
        MainPage page = Make.Add<MainPage>(menu, "MainPage");
        Transform t = page.transform;
        page.userNameText = Make.Text(t, "UserName");
        page.userLevel = Make.Text(t, "Level");
        page.coinText = Make.Text(t, "Coins");
        page.gemText = Make.Text(t, "Gems");
        return page;
    }

    static Page MultiplayerPage(Transform menu)
    {
        MultiplayerPage page = Make.Add<MultiplayerPage>(menu, "MultiplayerPage");
        Transform t = page.transform;
        // Region and lobby are Text objects; their prompt is what Show prints for them.
        GameObject region = Make.Text(t, "Region", "Select a region: 0 Europe, 1 US East, 2 Asia, 3 Japan, 5 Australia, 6 US West, 7 South America, 8 Canada East, 9 South Korea, 10 India").gameObject;
        GameObject lobby = Make.Text(t, "Menu", "Create a match, join a random one or browse the list").gameObject;

        CreateMatchSubPage create = Make.Add<CreateMatchSubPage>(t, "CreateMatch");
        create.roomName = Make.Add<InputField>(create.transform, "RoomName");
        create.Mode = Make.Add<Dropdown>(create.transform, "MatchMode");
        create.Mode.value = (int)OneShotMP.GameMode.TDM; // the options follow GameMode: 0 free for all, 1 team deathmatch
        create.MaxPlayer = Make.Add<Dropdown>(create.transform, "MaxPlayers");

        MatchRoomInfo list = Make.Add<MatchRoomInfo>(t, "MatchList");
        list.roomHolder = Make.GO("Rooms", list.transform).transform;
        // Five room rows, Room0 to Room4, each left inactive with its Join and Full labels.
        for (int i = 0; i < 5; i++)
        {
            RoomInfoEntity row = Make.Add<RoomInfoEntity>(list.roomHolder, "Room" + i);
            Transform r = row.transform;
            row.roomNameText = Make.Text(r, "Name");
            row.mapModeText = Make.Text(r, "Mode");
            row.playerCountText = Make.Text(r, "Players");
            row.mapNameText = Make.Text(r, "Map");
            row.joinGO = Make.Text(r, "Join", "Join").gameObject;
            row.fullGO = Make.Text(r, "Full", "Full").gameObject;
            row.gameObject.SetActive(false);
        }

        // The order is region, lobby, create match, match list; the loop starts all four inactive.
        page.allSubPages = new[] { region, lobby, create.gameObject, list.gameObject };
        foreach (GameObject sub in page.allSubPages)
        {
            sub.SetActive(false);
        }
        page.matchSubpage = create;
        page.matchRoomInfo = list;
        return page;
    }

    static Page LoadoutPage(Transform menu)
    {
        LoadoutPage page = Make.Add<LoadoutPage>(menu, "LoadoutPage");
        Transform t = page.transform;
        page.weaponPanel = Make.GO("WeaponPanel", t);
        Transform w = page.weaponPanel.transform;
        page.weaponName = Make.Text(w, "WeaponName");
        page.holder = Make.GO("Holder", w).transform;
        page.damageSlider = Make.Add<Slider>(w, "Damage");
        page.rangeSlider = Make.Add<Slider>(w, "Range");
        page.fireRateSlider = Make.Add<Slider>(w, "FireRate");
        page.accuracySlider = Make.Add<Slider>(w, "Accuracy");
        page.weaponCostText = Make.Text(w, "Cost");

        page.characterPanel = Make.GO("CharacterPanel", t);
        // One preview per model name, in the order Managers builds characterObject.
        page.allCharacters = new CharacterInfo[Prefabs.ModelNames.Length];
        for (int i = 0; i < page.allCharacters.Length; i++)
        {
            // The preview model shows its name; its skin goes on the renderers.
            CharacterInfo preview = Make.Text(page.characterPanel.transform, "Preview" + Prefabs.ModelNames[i], Prefabs.ModelNames[i]).gameObject.AddComponent<CharacterInfo>();
            // Body and Beard are SkinnedMeshRenderer children of the preview Text.
            preview.bodyRenderer = Make.Add<SkinnedMeshRenderer>(preview.transform, "Body");
            preview.beardRenderer = Make.Add<SkinnedMeshRenderer>(preview.transform, "Beard");
            page.allCharacters[i] = preview;
        }

        // Buy, Select and Selected are Text objects directly under the page.
        page.buyBtn = Make.Text(t, "BuyButton", "Buy").gameObject;
        page.selectBtn = Make.Text(t, "SelectButton", "Select").gameObject;
        page.selectedGO = Make.Text(t, "Selected", "Selected").gameObject;
        page.coinText = Make.Text(t, "Coins");
        page.gemText = Make.Text(t, "Gems");
        return page;
    }

    static Page SettingPage(Transform menu)
    {
        SettingPage page = Make.Add<SettingPage>(menu, "SettingPage");
        Transform t = page.transform;
        // The same controls as the game's pause panel, directly under SettingPage.
        page.soundText = Make.Text(t, "Sound");
        page.musicText = Make.Text(t, "Music");
        page.sensitivitySlider = Make.Add<Slider>(t, "Sensitivity");
        page.sensitivityText = Make.Text(t, "SensitivityValue");
        page.camEffect = Make.Add<Dropdown>(t, "CameraEffect");
        return page;
    }

    static Page StorePage(Transform menu)
    {
        StorePage page = Make.Add<StorePage>(menu, "StorePage");
        // The store page has only coin and gem texts.
        page.coinText = Make.Text(page.transform, "Coins");
        page.gemText = Make.Text(page.transform, "Gems");
        return page;
    }
}
