/*
 * Checks several library helpers on a freshly started game: weighted random picks through four
 * entry points and their edge results, the Mecanim state hashes, the sound manager's mute and
 * toggle settings, the gizmo colour and friend status strings. The weighted tests count 600 picks
 * into one bucket per index and compare each bucket with its share of the total weight. The sound
 * test reads its saved settings back from the SETTINGS JSON in PlayerPrefs, so each toggle is
 * checked both in its return value and in what was stored.
 */
using System.Collections.Generic;
using ExitGames.Client.GUI;
using UnityEngine;
using Xunit;

public class LibraryTests : GameTest
{
    /// <summary>
    /// Builds a FriendInfo with a chosen name, online flag and room, so ToString can be checked
    /// without any server state.
    /// </summary>
    class Friend : FriendInfo
    {
        public Friend(string name, bool online, string room)
        {
            Name = name;
            IsOnline = online;
            Room = room;
        }
    }

    /// <summary>
    /// Expected values are made the same way as the state hashes, through Animator.StringToHash of
    /// the state name.
    /// </summary>
    static int Hash(string state)
    {
        return Animator.StringToHash(state);
    }

    // 600 picks for the weights 1, 2, 3 and 0.
    static void AssertShares(int[] counts)
    {
        // With total weight 6, the expected counts are 600·1/6 = 100, 600·2/6 = 200 and 600·3/6 =
        // 300, each checked within ±50; weight 0 must give exactly 0.
        Assert.InRange(counts[0], 50, 150);
        Assert.InRange(counts[1], 150, 250);
        Assert.InRange(counts[2], 250, 350);
        Assert.Equal(0, counts[3]);
    }

    [Fact]
    public void LibraryWeightedPicksFollowTheWeights()
    {
        float[] weights = { 1f, 2f, 3f, 0f };
        int[] first = new int[4];
        int[] second = new int[4];
        int[] third = new int[4];
        int[] fourth = new int[4];
        // The randomizer maps each index to the same integer weights 1, 2, 3 and 0, so its counts
        // use the same bands as the float weights.
        WeightedRandomizer<int> randomizer = WeightedRandomizer.From(new Dictionary<int, int> { { 0, 1 }, { 1, 2 }, { 2, 3 }, { 3, 0 } });
        for (int i = 0; i < 600; i++)
        {
            first[WeightedRandom.GetRandomWeightedIndex(weights)]++;
            second[WeightedRandom.sGetRandomWeightedIndex(weights)]++;
            fourth[randomizer.TakeOne()]++;
        }
        // The batch form returns one index per requested pick, here 600 in one array.
        int[] many = WeightedRandom.GetRandomWeightedIndex(weights, 600);
        Assert.Equal(600, many.Length);
        foreach (int i in many)
        {
            third[i]++;
        }
        AssertShares(first);
        AssertShares(second);
        AssertShares(third);
        AssertShares(fourth);
    }

    [Fact]
    public void LibraryWeightedRandomEdgeCases()
    {
        // With no weights, GetRandomWeightedIndex gives 0 while sGetRandomWeightedIndex gives -1;
        // null also gives -1, and weights that are all zero or negative give -2.
        Assert.Equal(0, WeightedRandom.GetRandomWeightedIndex());
        Assert.Equal(-1, WeightedRandom.sGetRandomWeightedIndex());
        Assert.Equal(-1, WeightedRandom.sGetRandomWeightedIndex(null));
        Assert.Equal(-2, WeightedRandom.sGetRandomWeightedIndex(0f, -1f));
        // The batch form gives null for empty or null weights but an empty array when zero picks
        // are asked for.
        Assert.Null(WeightedRandom.GetRandomWeightedIndex(new float[0], 3));
        Assert.Null(WeightedRandom.GetRandomWeightedIndex(null, 3));
        Assert.Empty(WeightedRandom.GetRandomWeightedIndex(new[] { 1f }, 0));
        // Repeated because each pick is random: a zero or negative weight must never be chosen, so
        // index 1 is the only possible answer every time.
        for (int i = 0; i < 20; i++)
        {
            Assert.Equal(1, WeightedRandom.GetRandomWeightedIndex(0f, 5f));
            Assert.Equal(1, WeightedRandom.sGetRandomWeightedIndex(-5f, 1f));
        }
        // The weight -2 is never picked, so all three picks land on index 1.
        Assert.Equal(new[] { 1, 1, 1 }, WeightedRandom.GetRandomWeightedIndex(new[] { -2f, 1f }, 3));
        // A single entry is returned even though its weight is 0.
        Assert.Equal("only", WeightedRandomizer.From(new Dictionary<string, int> { { "only", 0 } }).TakeOne());
    }

    [Fact]
    public void LibraryMecanimLookUpsGiveTheStatesHashes()
    {
        MecanimHashHandler hashes = Manager<MecanimHashHandler>.Instance;
        Assert.Equal(Hash("sIdle"), hashes.getMovementState(MecanimHashHandler.MoveState.sIdle));
        Assert.Equal(Hash("cFreeMove"), hashes.getMovementState(MecanimHashHandler.MoveState.cFree));
        Assert.Equal(Hash("cAimMove"), hashes.getAimState(true));
        Assert.Equal(Hash("sAim"), hashes.getAimState(false));
        Assert.Equal(Hash("sMove"), hashes.getStandMoveState(0.1f));
        Assert.Equal(Hash("sIdle"), hashes.getStandMoveState(0f));
        Assert.Equal(Hash("longFall"), hashes.getAirState(MecanimHashHandler.AirState.longFall));
        // An air state value outside the enum's named states gives -1.
        Assert.Equal(-1, hashes.getAirState((MecanimHashHandler.AirState)9));
        Assert.Equal(Hash("UnEquip"), hashes.getEquipState(MecanimHashHandler.EquipState.UnEquip));
        Assert.Equal(Hash("shotgunFire"), hashes.Fire(WeaponObject.FireType.Shotgun));
        // A shotgun reload uses the rifle's reload state, while a pistol has its own.
        Assert.Equal(Hash("rifleReload"), hashes.Reload(WeaponObject.FireType.Shotgun));
        Assert.Equal(Hash("pistolReload"), hashes.Reload(WeaponObject.FireType.Pistol));
        Assert.Equal(Hash("High Vault"), hashes.mecHash["High Vault"]);
        // DeathAnim picks one of two death states, so only membership can be checked.
        Assert.Contains(hashes.DeathAnim(), new[] { Hash("Death Forward"), Hash("Death Backward") });
    }

    [Fact]
    public void LibrarySoundManagerPlaysMutesAndToggles()
    {
        // The user settings are set up first; the toggles below are then checked against the saved
        // SETTINGS JSON.
        Manager<UserManager>.Instance.InitUserSettings();
        AudioSource shot = new GameObject("Shot").AddComponent<AudioSource>();
        // A clip of length 1 gives PlaySound something to play, so isPlaying can be checked.
        shot.clip = new AudioClip { length = 1f };
        AudioSource song = new GameObject("Song").AddComponent<AudioSource>();
        SoundManager.PlaySound(shot);
        SoundManager.PlayMusic(song);
        Assert.True(shot.isPlaying);
        // Muting music affects the music source only; the sound source stays audible until
        // MuteSound.
        SoundManager.MuteMusic(true);
        Assert.True(song.mute);
        Assert.False(shot.mute);
        SoundManager.MuteSound(true);
        Assert.True(shot.mute);

        // Although MuteSound(true) muted the source, the stored setting was still on, so
        // toggleSound turns it off, returns false and saves soundOn = false.
        Assert.False(SoundManager.toggleSound());
        Assert.False(JsonUtility.FromJson<UserSetting>(PlayerPrefs.GetString("SETTINGS")).soundOn);
        AudioSource late = new GameObject("Late").AddComponent<AudioSource>();
        // A source started while sound is switched off comes up muted.
        SoundManager.PlayOneShot(late, null);
        Assert.True(late.mute);
        // Toggling again turns sound back on; toggleMusic then turns music off and saves musicOn =
        // false.
        Assert.True(SoundManager.toggleSound());
        Assert.False(SoundManager.toggleMusic());
        Assert.False(JsonUtility.FromJson<UserSetting>(PlayerPrefs.GetString("SETTINGS")).musicOn);
    }

    [Fact]
    public void LibraryGizmoDrawSetsTheColour()
    {
        Color red = new Color(1f, 0f, 0f, 1f);
        GizmoTypeDrawer.Draw(Vector3.zero, GizmoType.WireSphere, red, 2f);
        Assert.Equal(red, Gizmos.color);
    }

    [Fact]
    public void LibraryFriendInfoTellsWhereTheFriendIs()
    {
        // The format is the name, a tab and " is: " with a status: online with a room gives
        // playing, online with an empty room gives on master, and offline wins over any room.
        Assert.Equal("Ann\t is: playing", new Friend("Ann", true, "Room 1").ToString());
        Assert.Equal("Bob\t is: on master", new Friend("Bob", true, "").ToString());
        Assert.Equal("Cid\t is: offline", new Friend("Cid", false, "Room 1").ToString());
    }
}
