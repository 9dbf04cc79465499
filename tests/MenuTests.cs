/*
 * Exercises the menu flow against a PlayFab server kept in a file. The helpers fill and submit the
 * home page's register, login and guest forms, and `Server`, `Saved` and `Balance` read the stored
 * account back from `PlayFabServer.FilePath`. Each test reaches a state through `Run` commands,
 * then compares on-screen text, manager state through `Manager<T>.Instance`, and `PlayerPrefs`
 * with what the server file holds. `Start()` is called between steps where a test checks what
 * lasts across it. Waits give server calls time to finish before their results are read.
 */
using System.IO;
using System.Text.Json;
using PlayFab;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// The defaults make a valid account. The validation test changes one argument at a time to hit
    /// each error.
    /// </summary>
    static void Register(string name = "amy", string password = "pass", string email = "a@b.io")
    {
        Run("call HomePage OpenPanel 1");
        Run("type RegUsername " + name);
        Run("type RegPassword " + password);
        Run("type RegEmail " + email);
        Run("call HomePage Register");
        // The wait lets the server reply before a test reads the page or the file.
        Run("wait 1");
    }

    static void Login(string name, string password)
    {
        Run("call HomePage OpenPanel 2");
        Run("type LogUsername " + name);
        Run("type LogPassword " + password);
        Run("call HomePage Login");
        Run("wait 1");
    }

    static void Guest()
    {
        Run("call HomePage PlayAsGuest");
        Run("wait 1.5");
    }


    // The account as the PlayFab server keeps it in its file.
    static JsonElement Server(string user)
    {
        // Reads and parses the whole file on each call, so it reflects the latest write. It
        // returns the first account whose `Username` matches and fails the test when none does.
        foreach (JsonElement account in JsonDocument.Parse(File.ReadAllText(PlayFabServer.FilePath)).RootElement.EnumerateArray())
        {
            if (account.GetProperty("Username").ToString() == user)
            {
                return account;
            }
        }
        throw new Xunit.Sdk.XunitException("no account " + user);
    }

    static JsonElement Saved(string user, string key)
    {
        // Each `Data` entry holds JSON text inside a string, so it is parsed a second time to
        // reach its fields.
        return JsonDocument.Parse(Server(user).GetProperty("Data").GetProperty(key).GetString()).RootElement;
    }

    static int Balance(string user, string currency)
    {
        return Server(user).GetProperty("VirtualCurrency").GetProperty(currency).GetInt32();
    }

    static WeaponData Weapon(string id)
    {
        // `wepData` carries the weapon's `unlocked` flag, which the tests read.
        return Manager<WeaponManager>.Instance.getWeaponInfo(id).wepData;
    }

    [Fact]
    public void MenuStartUpLoadsGunDataAndShowsHomePage()
    {
        Assert.True(Active("HomePage/MainPanel"));
        Assert.False(Active("MessagePopUp"));
        // A PlayFab session exists at start-up, before any login.
        Assert.NotNull(PlayFabServer.SessionPlayFabId);
        // Weapon costs come from the loaded gun data: 3000 for `rifle_02` and 1500 for
        // `pistol_02`. The buy test relies on the 1500.
        Assert.Equal(3000, Manager<WeaponManager>.Instance.getWeaponInfo("rifle_02").GunData.weaponCost);
        Assert.Equal(1500, Manager<WeaponManager>.Instance.getWeaponInfo("pistol_02").GunData.weaponCost);
    }

    [Fact]
    public void MenuRegisterOpensMainPageWithTheNewAccount()
    {
        Register();
        Assert.True(Active("MainPage"));
        Assert.Equal("amy", Text("MainPage/UserName"));
        // A new account starts with 1000 coins and 100 gems. The store and buy tests compute their
        // balances from these.
        Assert.Equal("1000", Text("MainPage/Coins"));
        Assert.Equal("100", Text("MainPage/Gems"));
        Assert.Equal(Manager<CharacterManager>.Instance.selectedCharacter, Saved("amy", "UserCharacterData").GetProperty("selectedCharacter").GetString());
        Assert.Equal("rifle_01", Saved("amy", "UserWeaponData").GetProperty("selectedWeapons").GetProperty("primarySelection").GetString());

        // Stats gained since are sent as they are, and kept.
        UserManager user = Manager<UserManager>.Instance;
        // XP is changed only locally. `UpdateStats` false sends it as it stands, and afterwards
        // both the server and the local value read 1500.
        user.XP = 1500;
        Run("call Managers UpdateStats false");
        Run("wait 0.5");
        Assert.Equal(1500, Server("amy").GetProperty("Statistics").GetProperty("XP").GetInt32());
        Assert.Equal(1500, user.XP);

        Run("call SettingPage LogOut");
        // Registering the same name again fails: the register panel stays open with the
        // duplicate-name error.
        Register();
        Assert.True(Active("RegisterPanel"));
        Assert.Equal("User name already exists", Text("RegError"));
    }

    [Fact]
    public void MenuLoginShowsTheErrorThenOpensMainPageWithTheSavedLoadout()
    {
        Register();
        string character = Manager<CharacterManager>.Instance.selectedCharacter;
        // Restarts the menu, so the login below must bring back the character chosen at
        // registration.
        Start();
        Login("amy", "wrong");
        Assert.True(Active("LoginPanel"));
        Assert.Equal("Invalid username or password", Text("LogError"));

        Login("amy", "pass");
        Assert.True(Active("MainPage"));
        Assert.Equal("amy", Text("MainPage/UserName"));
        Assert.Equal(character, Manager<CharacterManager>.Instance.selectedCharacter);
        Assert.True(Weapon("pistol_01").unlocked);
        // A successful login stores the user name and password in `PlayerPrefs` under "LocalUser"
        // as JSON.
        AuthManager.LocalUser saved = JsonUtility.FromJson<AuthManager.LocalUser>(PlayerPrefs.GetString("LocalUser"));
        Assert.Equal("amy", saved.userName);
        Assert.Equal("pass", saved.password);
    }

    [Fact]
    public void MenuQuickLoginUsesTheSavedCredentials()
    {
        // With no saved login, `QuickLogin` returns False. After a login and a restart it returns
        // True and reaches the main page within a second.
        Assert.Contains("= False", Run("call AuthManager QuickLogin"));
        Register();
        Run("call SettingPage LogOut");
        Login("amy", "pass");
        Start();
        Assert.Contains("= True", Run("call AuthManager QuickLogin"));
        Run("wait 1");
        Assert.True(Active("MainPage"));
        Assert.Equal("amy", Text("MainPage/UserName"));
        Assert.Contains("amy", PlayerPrefs.GetString("LocalUser"));
    }

    [Fact]
    public void MenuGuestGetsCoinsGemsACharacterAndTheDefaultWeapons()
    {
        Guest();
        Assert.True(Active("MainPage"));
        Assert.Equal("5000", Text("MainPage/Coins"));
        Assert.Equal("10", Text("MainPage/Gems"));
        Assert.StartsWith("Guest", Text("MainPage/UserName"));
        CharacterManager characters = Manager<CharacterManager>.Instance;
        // A guest has exactly one unlocked character, and it is the selected one.
        Assert.Single(characters.allCharacters, c => c.data.unlocked);
        Assert.True(characters.isUnlocked(characters.selectedCharacter));
        Assert.True(Weapon("rifle_01").unlocked && Weapon("pistol_01").unlocked);
        Assert.False(Weapon("rifle_02").unlocked || Weapon("pistol_02").unlocked);

        // The guest's choice leaves the defaults that a new account starts with.
        Manager<WeaponManager>.Instance.UnlockWeapon("rifle_02");
        // `SelectWeapon` 1 makes the guest's `rifle_02` the primary. The new account after logout
        // still has `rifle_02` locked and `rifle_01` as primary.
        Run("call Managers SelectWeapon 1 true");
        Run("call SettingPage LogOut");
        Register();
        Assert.False(Weapon("rifle_02").unlocked);
        Assert.Equal("rifle_01", Manager<WeaponManager>.Instance.selectedWeapons.primarySelection);
    }

    [Fact]
    public void MenuMainPageShowsThePlayerAndOpensPages()
    {
        Guest();
        Assert.Equal("1", Text("MainPage/Level"));
        // Panel 5 is the store, and `MainMenu` page 1 brings back the main page.
        Run("call MainPage OpenPanel 5");
        Assert.True(Active("StorePage"));
        Assert.False(Active("MainPage"));
        Assert.Equal("5000", Text("StorePage/Coins"));
        Run("call MainMenu OpenPage 1");
        Assert.True(Active("MainPage"));
        Assert.False(Active("StorePage"));
    }

    [Fact]
    public void MenuLoadoutShowsWeaponsAndCharacters()
    {
        Guest();
        // Panel 3 is the loadout. It opens on the selected Rifle 01, and `Next` moves to the
        // locked Rifle 02, which shows `BuyButton` and its own stat sliders.
        Run("call MainPage OpenPanel 3");
        Assert.Equal("Rifle 01", Text("WeaponName"));
        Assert.True(Active("LoadoutPage/Selected"));
        Assert.Equal(10f, Get<Slider>("Damage").value);
        Run("call LoadoutPage Next 1");
        Assert.Equal("Rifle 02", Text("WeaponName"));
        Assert.True(Active("BuyButton"));
        Assert.False(Active("LoadoutPage/Selected"));
        Assert.Equal(100f, Get<Slider>("Range").value);
        Run("call LoadoutPage OpenTab 1");
        Assert.Equal("Pistol 01", Text("WeaponName"));

        // Tab 2 shows characters: the weapon panel hides and the preview named by the selected
        // character's `modelIndex` appears.
        Run("call LoadoutPage OpenTab 2");
        Assert.False(Active("WeaponPanel"));
        CharacterManager characters = Manager<CharacterManager>.Instance;
        Character selected = characters.allCharacters[characters.selectedIndex];
        CharacterInfo shown = Get<CharacterInfo>("Preview" + Prefabs.ModelNames[selected.modelIndex]);
        Assert.True(shown.gameObject.activeSelf);
        // `1 - modelIndex` names the other of the two previews this check expects, which must be
        // hidden.
        Assert.False(Active("Preview" + Prefabs.ModelNames[1 - selected.modelIndex]));
        // `Same` requires the preview to use the very material object the character manager holds
        // for that model and material index.
        Assert.Same(characters.characterObject[selected.modelIndex].materials[selected.matIndex].bodyMat, shown.bodyRenderer.material);
        Assert.True(Active("LoadoutPage/Selected"));
    }

    [Fact]
    public void MenuSelectSavesTheLoadoutAndRefusesALockedOne()
    {
        Register();
        Manager<WeaponManager>.Instance.UnlockWeapon("rifle_02");
        Run("call MainPage OpenPanel 3");
        Run("call LoadoutPage Next 1");
        Run("call LoadoutPage SelectCurrent");
        Assert.True(Active("LoadoutPage/Selected"));
        Run("wait 0.5");
        // Selecting the unlocked `rifle_02` is saved to the server within 0.5 s.
        Assert.Equal("rifle_02", Saved("amy", "UserWeaponData").GetProperty("selectedWeapons").GetProperty("primarySelection").GetString());

        string character = Manager<CharacterManager>.Instance.selectedCharacter;
        Run("call LoadoutPage OpenTab 2");
        Run("call LoadoutPage Next 1");
        // The next character is locked, so `SelectCurrent` is refused: `BuyButton` stays and
        // `selectedCharacter` is unchanged.
        Run("call LoadoutPage SelectCurrent");
        Assert.True(Active("BuyButton"));
        Assert.False(Active("LoadoutPage/Selected"));
        Assert.Equal(character, Manager<CharacterManager>.Instance.selectedCharacter);
    }

    [Fact]
    public void MenuRewardedAdUnlocksAndAnAdNotReadyShowsError()
    {
        Register();
        // `Ready` and `NextResult` set how the advertisement responds. A finished ad accepted from
        // the "Buy Weapon" popup unlocks `rifle_02` and swaps in the select button.
        Advertisement.Ready = true;
        Advertisement.NextResult = ShowResult.Finished;
        Run("call MainPage OpenPanel 3");
        Run("call LoadoutPage Next 1");
        Run("call LoadoutPage BuyCurrent");
        Assert.Equal("Buy Weapon", Text("MessagePopUp"));
        Run("call MainMenu Accept_PopUP");
        Assert.True(Weapon("rifle_02").unlocked);
        Assert.True(Active("SelectButton"));
        Assert.False(Active("BuyButton"));

        // With no ad ready, accepting the buy shows "Error!" and the character stays locked.
        Advertisement.Ready = false;
        Run("call LoadoutPage OpenTab 2");
        Run("call LoadoutPage Next 1");
        Run("call LoadoutPage BuyCurrent");
        Run("call MainMenu Accept_PopUP");
        Assert.True(Active("MessagePopUp"));
        Assert.Equal("Error!", Text("MessagePopUp"));
        Assert.True(Active("BuyButton"));
    }

    [Fact]
    public void MenuBuyWeaponAndCharacterTakeCoinsAndRefuseOwnedOrUnaffordable()
    {
        Register();
        // 1000 starting coins plus 1500 makes 2500. Buying weapon 1, which is `pistol_02` at 1500,
        // leaves 1000 on the server.
        Manager<UserManager>.Instance.addVirtualCurrency("CO", 1500);
        Run("wait 0.1");
        Assert.Contains("= True", Run("call Managers BuyWeapon 1 false"));
        Run("wait 0.5");
        Assert.Equal(1000, Balance("amy", "CO"));
        Assert.True(Weapon("pistol_02").unlocked);
        CharacterManager characters = Manager<CharacterManager>.Instance;
        // The selected character is already owned, so buying it returns False.
        Assert.Contains("= False", Run("call Managers BuyCharacter " + characters.selectedIndex));
        int locked = characters.allCharacters.FindIndex(c => !c.data.unlocked);
        // The first locked character costs the remaining 1000 and leaves 0. With nothing left,
        // buying the next locked one returns False and it stays locked.
        Assert.Contains("= True", Run("call Managers BuyCharacter " + locked));
        Run("wait 0.5");
        Assert.Equal("0", Text("MainPage/Coins"));
        Assert.Equal(0, Balance("amy", "CO"));
        Assert.True(Saved("amy", "UserCharacterData").GetProperty("allCharacters")[locked].GetProperty("unlocked").GetBoolean());
        int other = characters.allCharacters.FindIndex(c => !c.data.unlocked);
        Assert.Contains("= False", Run("call Managers BuyCharacter " + other));
        Assert.False(characters.allCharacters[other].data.unlocked);
    }

    [Fact]
    public void MenuStoreSellsCoinsForGemsAndRefusesGuests()
    {
        Register();
        Run("call MainPage OpenPanel 5");
        Run("call StorePage BuyCoin 0");
        // Coin pack 0 turns 1000 coins into 2200 and 100 gems into 40: 1200 coins for 60 gems. A
        // second buy needs 60 gems while 40 remain, so it is refused and the gems stay at 40.
        Assert.Equal("Buy 1200 coin?", Text("MessagePopUp"));
        Run("call MainMenu Accept_PopUP");
        Assert.Equal("2200", Text("StorePage/Coins"));
        Assert.Equal("40", Text("StorePage/Gems"));
        Assert.False(Active("LoadingPopUp"));
        Assert.Equal(2200, Balance("amy", "CO"));
        Assert.Equal(40, Balance("amy", "GM"));
        Run("call StorePage BuyCoin 0");
        Run("call MainMenu Accept_PopUP");
        Assert.Equal("Not enough gem", Text("MessagePopUp"));
        Assert.Equal(40, Balance("amy", "GM"));

        Run("call SettingPage LogOut");
        // After logout, this quick login lands in a guest session, shown by the guest's 10 gems.
        // Both coin and gem purchases are then refused.
        Run("call HomePage QuickLogin");
        Run("wait 1.5");
        Run("call MainPage OpenPanel 5");
        Run("call StorePage BuyCoin 0");
        Assert.Equal("Must be logged in to buy Coins", Text("MessagePopUp"));
        Run("call StorePage BuyGem 0");
        Assert.Equal("Must be logged in to buy Gems", Text("MessagePopUp"));
        Assert.Equal("10", Text("StorePage/Gems"));

        // The guest logs out and amy logs in: no longer a guest.
        Run("call SettingPage LogOut");
        Login("amy", "pass");
        Run("call MainPage OpenPanel 5");
        Run("call StorePage BuyCoin 0");
        Assert.Equal("Buy 1200 coin?", Text("MessagePopUp"));
    }

    [Fact]
    public void MenuSettingsAreKeptAndShownAgain()
    {
        Guest();
        // Panel 4 is settings. Each change is written at once to `PlayerPrefs` under "SETTINGS" as
        // JSON.
        Run("call MainPage OpenPanel 4");
        Assert.Equal("ON", Text("Music"));
        Run("call SettingPage ToogleMusic");
        Assert.Equal("OFF", Text("Music"));
        UserSetting saved = JsonUtility.FromJson<UserSetting>(PlayerPrefs.GetString("SETTINGS"));
        Assert.False(saved.musicOn);
        Assert.True(saved.soundOn);
        Run("call SettingPage ToggleSound");
        Assert.Equal("OFF", Text("Sound"));
        Run("set Sensitivity 2.5");
        Run("call SettingPage SetSensitivity");
        Assert.Equal("2.5", Text("SensitivityValue"));
        Run("set CameraEffect 2");
        Run("call SettingPage SetCameraEffect");

        // After a restart and a new guest session, the settings page shows the stored values
        // again.
        Start();
        Guest();
        Run("call MainPage OpenPanel 4");
        Assert.Equal("OFF", Text("Sound"));
        Assert.Equal("OFF", Text("Music"));
        Assert.Equal(2.5f, Get<Slider>("Sensitivity").value);
        Assert.Equal("2.5", Text("SensitivityValue"));
        Assert.Equal(2, Get<Dropdown>("CameraEffect").value);
    }

    [Fact]
    public void MenuLogOutClearsTheDataAndShowsHomePage()
    {
        Register();
        Run("call MainPage OpenPanel 4");
        Run("call SettingPage LogOut");
        Assert.True(Active("HomePage/MainPanel"));
        Assert.False(Active("SettingPage"));
        // Logging out clears the logged-in flag and the user name, and locks every weapon and
        // character.
        Assert.False(AuthManager.loggedIn);
        Assert.False(Weapon("rifle_01").unlocked);
        Assert.DoesNotContain(Manager<CharacterManager>.Instance.allCharacters, c => c.data.unlocked);
        Assert.Empty(Manager<UserManager>.Instance.UserName);
    }

    [Fact]
    public void MenuReloadDataShowsMainPageWithFreshCurrency()
    {
        Guest();
        Run("call MainPage OpenPanel 5");
        Manager<UserManager>.Instance.Coin = 777;
        Manager<UserManager>.Instance.Gem = 3;
        // `ReloadData` closes the store and shows the main page with the `UserManager` values set
        // just before, 777 and 3.
        Run("call AuthManager ReloadData");
        Assert.True(Active("MainPage"));
        Assert.False(Active("StorePage"));
        Assert.Equal("777", Text("MainPage/Coins"));
        Assert.Equal("3", Text("MainPage/Gems"));
    }

    [Fact]
    public void MenuPopUpsShowMessagesAndCallTheirEvents()
    {
        MainMenu menu = Manager<MainMenu>.Instance;
        menu.ShowPopUp("Wait");
        Assert.True(Active("LoadingPopUp"));
        Assert.Equal("Wait", Text("LoadingPopUp"));
        // A message popup replaces the loading popup.
        menu.OpenPopUp("Hello");
        Assert.False(Active("LoadingPopUp"));
        Assert.True(Active("MessagePopUp"));
        Assert.Equal("Hello", Text("MessagePopUp"));

        string calls = string.Empty;
        menu.OpenPopUp("Sure?", () => calls += "a");
        Run("call MainMenu Accept_PopUP");
        // The second accept finds the popup already closed, so the action adds "a" only once.
        Run("call MainMenu Accept_PopUP");
        Assert.False(Active("MessagePopUp"));
        menu.OpenPopUp("Really?", () => calls += "b", () => calls += "c");
        Assert.True(Active("ConfirmPopUp"));
        Assert.Equal("Really?", Text("ConfirmPopUp"));
        // Declining the confirm popup runs its second action and not the first, which gives "ac"
        // overall.
        Run("call MainMenu Decline_PopUP");
        Assert.False(Active("ConfirmPopUp"));
        Assert.Equal("ac", calls);
    }

    [Fact]
    public void MenuSocialLinksOpenTheirPages()
    {
        // Each call's output names the page address that the link opens.
        Assert.Contains("https://twitter.com/example_studio", Run("call MainMenu OpenTwitter"));
        Assert.Contains("https://www.facebook.com/examplestudio/", Run("call MainMenu OpenFacebook"));
        Assert.Contains("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID", Run("call MainMenu OpenYoutube"));
    }

    [Fact]
    public void MenuRegisterRefusesShortNamePasswordAndEmail()
    {
        Register("ab");
        Assert.Equal("Username too short", Text("RegError"));
        Register("amy", "abc");
        Assert.Equal("Password too short", Text("RegError"));
        Register("amy", "pass", "a@b.i");
        Assert.Equal("Enter a valid Email", Text("RegError"));
        Assert.True(Active("RegisterPanel"));
        Assert.DoesNotContain("amy", File.ReadAllText(PlayFabServer.FilePath));
    }

    [Fact]
    public void MenuStartUpShowsOldVersionOrServerFailure()
    {
        string titleData = Path.Combine(dataFolder, "old-title.json");
        File.WriteAllText(titleData, "{\"Data\": {\"GAMEDATA\": {\"version\": \"0.000\", \"primaryWeapons\": [], \"secondaryWeapons\": []}}}");
        // `TitleDataPath` is set after `Setup` and before the wait, so start-up reads the old
        // version file. It shows the update message and loads no costs from its empty weapon
        // lists.
        GameHost.Setup(dataFolder);
        PlayFabServer.TitleDataPath = titleData;
        Run("wait 0.2");
        Assert.True(Active("MessagePopUp"));
        Assert.Equal("A new version is available, please update the game", Text("MessagePopUp"));
        Assert.False(Active("HomePage"));
        Assert.NotEqual(3000, Manager<WeaponManager>.Instance.getWeaponInfo("rifle_02").GunData.weaponCost);

        GameHost.Setup(dataFolder);
        // With the server offline, start-up shows the no-connection message instead of the home
        // page.
        PlayFabServer.Offline = true;
        Run("wait 0.2");
        Assert.True(Active("MessagePopUp"));
        Assert.Equal("No Connection Detected!", Text("MessagePopUp"));
        Assert.False(Active("HomePage"));
    }

    [Fact]
    public void MenuLoadoutWrapsAtBothEnds()
    {
        Guest();
        Run("call MainPage OpenPanel 3");
        // Stepping back from Rifle 01 wraps to Rifle 02, the last rifle, and stepping forward
        // wraps back to the first.
        Run("call LoadoutPage Next -1");
        Assert.Equal("Rifle 02", Text("WeaponName"));
        Run("call LoadoutPage Next 1");
        Assert.Equal("Rifle 01", Text("WeaponName"));

        // Only the selected character is unlocked: four steps either way come back to it.
        Run("call LoadoutPage OpenTab 2");
        foreach (int dir in new[] { -1, 1 })
        {
            // The first step leaves the selected character, and three more complete the loop back
            // to it.
            Run("call LoadoutPage Next " + dir);
            Assert.False(Active("LoadoutPage/Selected"));
            for (int i = 0; i < 3; i++)
            {
                Run("call LoadoutPage Next " + dir);
            }
            Assert.True(Active("LoadoutPage/Selected"));
        }
    }

    [Fact]
    public void MenuLevelFollowsExperience()
    {
        UserManager user = Manager<UserManager>.Instance;
        // The level rises at 1000 and 3000 experience: 999 is still level 1, 1000 to 2999 is level
        // 2, and 3000 is level 3.
        Assert.Equal(1, user.GetLevelForExperience(0));
        Assert.Equal(1, user.GetLevelForExperience(999));
        Assert.Equal(2, user.GetLevelForExperience(1000));
        Assert.Equal(2, user.GetLevelForExperience(2999));
        Assert.Equal(3, user.GetLevelForExperience(3000));
    }
}
