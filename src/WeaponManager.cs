/*
 * Keeps the inspector-configured primary and secondary weapon lists, indexes them by weapon ID,
 * and tracks which weapons are unlocked and which one is selected in each slot. SelectWeapon and
 * BuyWeapon change the per-weapon data in place and ask UserManager to save the weapon blob, which
 * UserManager later fetches through getSaveData; UnlockWeapon and ad rewards only change local
 * state. getNewData, LoadSaveData and LoadGuest fill the same state for new, returning and guest
 * players, and LoadGunData overlays gun stats by ID. Selected IDs and their list positions are
 * kept in two parallel structures that these loaders update together.
 */
using System.Collections.Generic;
using UnityEngine;
using EasyEditor;
using PlayFab.ClientModels;
using PlayFab;


/// <summary>
/// Shape of the JSON that GenerateData logs: a version string and ID-plus-gun-data lists for each
/// slot.
/// </summary>
public class GameData
{
    public string version = "0.01";
    public List<WeaponGunData> primaryWeapons;
    public List<WeaponGunData> secondaryWeapons;
}

public class WeaponManager : Manager<WeaponManager>
{
    /// <summary>
    /// Positions in these lists are the index that SelectWeapon, BuyWeapon, GetWeapon and
    /// GetWeaponID take.
    /// </summary>
    public List<WeaponInfo> primaryWeapons;
    public List<WeaponInfo> secondaryWeapons;

    [Space(3)]
    [Header("Weapon Selection")]
    public WeaponSelection defaultWeapons;
    /// <summary>
    /// Holds selected weapon IDs, while selectedIndex holds their positions in the lists; the two
    /// are updated together.
    /// </summary>
    public WeaponSelection selectedWeapons;

    public WeaponIndexSelection selectedIndex;



    /// <summary>
    /// Shares the same WeaponInfo objects as the lists, so a change made through an ID lookup is
    /// seen through the lists too.
    /// </summary>
    private Dictionary<string, WeaponInfo> _allWeapon;

    /// <summary>
    /// Dictionary.Add throws on a repeated ID, so IDs must be unique across both lists.
    /// </summary>
    protected override void ManagerAwake()
    {
        _allWeapon = new Dictionary<string, WeaponInfo>();
        for (int i = 0; i < primaryWeapons.Count; i++)
        {
            _allWeapon.Add(primaryWeapons[i].wepData.weaponID, primaryWeapons[i]);
        }

        for (int i = 0; i < secondaryWeapons.Count; i++)
        {
            _allWeapon.Add(secondaryWeapons[i].wepData.weaponID, secondaryWeapons[i]);
        }
    }

    /// <summary>
    /// Logs an error and returns null for an unknown ID; UnlockWeapon uses the result directly.
    /// </summary>
    public WeaponInfo getWeaponInfo(string _id)
    {
        if (_allWeapon.ContainsKey(_id))
        {
            return _allWeapon[_id];
        }
        Debug.LogError("ID does not exist");
        return null;
    }

    public void UnlockWeapon(string _id)
    {
        WeaponInfo thisID = getWeaponInfo(_id);
        thisID.wepData.unlocked = true;
      
    }

    public bool isSelected(string _id, bool primaryWeapon)
    {
        return primaryWeapon ? _id == selectedWeapons.primarySelection : _id == selectedWeapons.secondarySelection;
    }

    /// <summary>
    /// Refuses a locked weapon without saving; otherwise records the ID and index for the slot and
    /// queues a weapon save. index must be in range for the chosen list.
    /// </summary>
    public bool SelectWeapon(int index, bool primaryWeapon)
    {
        if (primaryWeapon)
        {
            if (!primaryWeapons[index].wepData.unlocked)
            {
                return false;
            }
            selectedWeapons.primarySelection = primaryWeapons[index].wepData.weaponID;
            selectedIndex.primarySelection = index;
            Manager<UserManager>.GetInstance().SaveData(SaveType.WEPDATA);
            return true;
        }
        else
        {
            if (!secondaryWeapons[index].wepData.unlocked)
            {
                return false;
            }
            
            selectedWeapons.secondarySelection = secondaryWeapons[index].wepData.weaponID;
            selectedIndex.secondarySelection = index;
            Manager<UserManager>.GetInstance().SaveData(SaveType.WEPDATA);
            return true;
        }
    }




    /// <summary>
    /// Fails when already unlocked or when the cached coin balance is short, e.g. price 500 with
    /// 400 coins. On success the weapon is unlocked locally and the save queued right away, while
    /// the coin deduction completes later on the server.
    /// </summary>
    public bool BuyWeapon(int index, bool primaryWeapon)
    {
        int _price = primaryWeapon ? primaryWeapons[index].GunData.weaponCost : secondaryWeapons[index].GunData.weaponCost;
        bool _unlockState = primaryWeapon ? primaryWeapons[index].wepData.unlocked : secondaryWeapons[index].wepData.unlocked;
        WeaponData _data = primaryWeapon ? primaryWeapons[index].wepData : secondaryWeapons[index].wepData;
        
        if (_unlockState)
        {
            return false;
        }

        if (Manager<UserManager>.GetInstance().canBuyWithCoin(_price))
        {
            _data.unlocked = true;
            Manager<UserManager>.GetInstance().removeVirtualCurrency("CO", _price);

            Manager<UserManager>.GetInstance().SaveData(SaveType.WEPDATA);

            return true;
        }
        return false;


    }

    public GameObject GetWeapon(int index, bool primaryWeapon)
    {
        if (primaryWeapon)
            return primaryWeapons[index].weaponObject;
        return secondaryWeapons[index].weaponObject;
    }

    public string GetWeaponID(int index, bool primaryWep)
    {

        if (primaryWep)
            return primaryWeapons[index].wepData.weaponID;
        return secondaryWeapons[index].wepData.weaponID;
        
    }

    /// <summary>
    /// Unlocks both default weapons by ID, which must exist in the dictionary, then finds their
    /// list positions; if a default is missing from its list, that slot's index keeps its previous
    /// value.
    /// </summary>
    public void LoadGuest()
    {
        _allWeapon[defaultWeapons.primarySelection].wepData.unlocked = true;
        _allWeapon[defaultWeapons.secondarySelection].wepData.unlocked = true;

        for (int i = 0; i < primaryWeapons.Count; i++)
        {
            if (primaryWeapons[i].wepData.weaponID == defaultWeapons.primarySelection)
            {
                selectedIndex.primarySelection = i;
            }
        }

        for (int i = 0; i < secondaryWeapons.Count; i++)
        {
            if (secondaryWeapons[i].wepData.weaponID == defaultWeapons.secondarySelection)
            {
                selectedIndex.secondarySelection = i;
            }
        }


        // A new WeaponSelection copied from the defaults, rather than a reference to
        // defaultWeapons.
        selectedWeapons = new WeaponSelection { primarySelection = defaultWeapons.primarySelection, secondarySelection = defaultWeapons.secondarySelection };

    }


    [EasyEditor.Inspector]
    void GenerateValues ()
    {

        for (int i = 0; i < primaryWeapons.Count; i++)
        {
            primaryWeapons[i].weaponType = WeaponType.Rifle;
        }

        for (int i = 0; i < secondaryWeapons.Count; i++)
        {
            secondaryWeapons[i].weaponType = WeaponType.Pistol;
        }
    }


    /// <summary>
    /// Returns true when a rewarded video starts, not when the weapon unlocks; the unlock happens
    /// in HandleShowResult. Already-unlocked weapons and ads that are not ready return false.
    /// </summary>
    public bool Beta_Unlock(int index, bool primaryWeapon)
    {
        bool _unlockState = primaryWeapon ? primaryWeapons[index].wepData.unlocked : secondaryWeapons[index].wepData.unlocked;

        if (_unlockState)
        {
            return false;
        }


        if (UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"))
        {
            Debug.Log("Here");
            adUnlockIndex = index;
            ad_primary = primaryWeapon;
            var options = new UnityEngine.Advertisements.ShowOptions { resultCallback =  HandleShowResult};

            UnityEngine.Advertisements.Advertisement.Show("rewardedVideo", options);
            return true;
        }
        Debug.Log("Nope");
        return false;
    }

    /// <summary>
    /// Target of the pending ad; a second Beta_Unlock before the result arrives overwrites it.
    /// </summary>
    int adUnlockIndex;
    bool ad_primary;

    /// <summary>
    /// Unlocks only when the ad finished; skipped or failed ads leave the weapon locked. No save is
    /// queued here.
    /// </summary>
    void HandleShowResult (UnityEngine.Advertisements.ShowResult result) {
        WeaponData _weaponData = ad_primary ? primaryWeapons[adUnlockIndex].wepData : secondaryWeapons[adUnlockIndex].wepData;
        switch (result)
        {
            case UnityEngine.Advertisements.ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                _weaponData.unlocked = true;
                break;
            case UnityEngine.Advertisements.ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case UnityEngine.Advertisements.ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }


    /// <summary>
    /// Used for a player with no saved data: unlocks the defaults, resets the selection to them and
    /// serializes every weapon's data, primaries first; other unlock flags are serialized as they
    /// currently stand.
    /// </summary>
    public string getNewData()
    {
        List<WeaponData> allWeapons = new List<WeaponData>();
        _allWeapon[defaultWeapons.primarySelection].wepData.unlocked = true;
        _allWeapon[defaultWeapons.secondarySelection].wepData.unlocked = true;
 
        for (int i = 0; i < primaryWeapons.Count; i++ )
        {
            allWeapons.Add(primaryWeapons[i].wepData);

            if (primaryWeapons[i].wepData.weaponID == defaultWeapons.primarySelection)
            {
                selectedIndex.primarySelection = i;
            }
        }

        for ( int i =0; i < secondaryWeapons.Count; i++)
        {
            allWeapons.Add(secondaryWeapons[i].wepData);

            if (secondaryWeapons[i].wepData.weaponID == defaultWeapons.secondarySelection)
            {
                selectedIndex.secondarySelection = i;
            }
        }

        selectedWeapons = new WeaponSelection { primarySelection = defaultWeapons.primarySelection, secondarySelection = defaultWeapons.secondarySelection };

        WeaponSaveData _Save = new WeaponSaveData
        {
            allWeaponData = allWeapons,
            selectedWeapons = this.selectedWeapons
        };

        return JsonUtility.ToJson(_Save);

    }

    /// <summary>
    /// Replaces each known weapon's data object with the saved one; unknown IDs are logged and
    /// skipped, and weapons absent from the save keep their current data. Indices are then
    /// recomputed from the loaded selection, and a slot whose ID is not found keeps its old index.
    /// </summary>
    public void LoadSaveData(WeaponSaveData weaponSaveData)
    {
        selectedWeapons =  weaponSaveData.selectedWeapons;
        for ( int i =0; i < weaponSaveData.allWeaponData.Count; i++)
        {
            if (_allWeapon.ContainsKey(weaponSaveData.allWeaponData[i].weaponID))
            {
                _allWeapon[weaponSaveData.allWeaponData[i].weaponID].wepData = weaponSaveData.allWeaponData[i];
            } 
            else {
                Debug.LogWarning("ID does not exist, ID: " + weaponSaveData.allWeaponData[i].weaponID);
            }
        }



        for (int i = 0; i < primaryWeapons.Count; i++)
        {
            if (primaryWeapons[i].wepData.weaponID == selectedWeapons.primarySelection)
            {
                selectedIndex.primarySelection = i;
            }
        }

        for (int i = 0; i < secondaryWeapons.Count; i++)
        {
            if (secondaryWeapons[i].wepData.weaponID == selectedWeapons.secondarySelection)
            {
                selectedIndex.secondarySelection = i;
                Debug.Log(secondaryWeapons[i].wepData.weaponID + " : " + i);
            }
        }
    }



    /// <summary>
    /// Overlays gun stats onto known weapons by ID, leaving unlock state and selection untouched.
    /// </summary>
    public void LoadGunData(List<WeaponGunData> gunData)
    {
        for (int i = 0; i < gunData.Count; i++)
        {
            if (_allWeapon.ContainsKey(gunData[i].weaponID))
            {
                _allWeapon[gunData[i].weaponID].GunData = gunData[i].GunData;
            }
            else
            {
                Debug.LogWarning("ID does not exist, ID: " + gunData[i].weaponID);
            }
        }
    }

    /// <summary>
    /// Same layout as getNewData but serializes the current state without changing anything.
    /// </summary>
    public string getSaveData()
    {
        List<WeaponData> allWeapons = new List<WeaponData>();
        for (int i = 0; i < primaryWeapons.Count; i++)
        {
            allWeapons.Add(primaryWeapons[i].wepData);
        }

        for (int i = 0; i < secondaryWeapons.Count; i++)
        {
            allWeapons.Add(secondaryWeapons[i].wepData);
        }

        WeaponSaveData _Save = new WeaponSaveData
        {
            allWeaponData = allWeapons,
            selectedWeapons = this.selectedWeapons
        };

        return JsonUtility.ToJson(_Save);

    }

    /// <summary>
    /// Locks every weapon; the selected IDs and indices are left as they are.
    /// </summary>
    public void ClearData()
    {
        for (int i = 0; i < primaryWeapons.Count; i++)
        {
            primaryWeapons[i].wepData.unlocked = false;
        }

        for (int i = 0; i < secondaryWeapons.Count; i++)
        {
            secondaryWeapons[i].wepData.unlocked = false;
        }
    }

    [EasyEditor.Inspector]
    void GenerateData()
    {
        GameData data = new GameData();

        List<WeaponGunData> _primaryWeapon = new List<WeaponGunData>();
        for (int i = 0; i < primaryWeapons.Count; i++)
        {
            WeaponGunData _newData = new WeaponGunData();
            _newData.weaponID = primaryWeapons[i].wepData.weaponID;
            _newData.GunData = primaryWeapons[i].GunData;
            _primaryWeapon.Add(_newData);
        }

        List<WeaponGunData> _secondaryWeapon = new List<WeaponGunData>();
        for (int i = 0; i < secondaryWeapons.Count; i++)
        {
            WeaponGunData _newData = new WeaponGunData();
            _newData.weaponID = secondaryWeapons[i].wepData.weaponID;
            _newData.GunData = secondaryWeapons[i].GunData;
            _secondaryWeapon.Add(_newData);

        }

        data.version = "0.01";
        data.primaryWeapons = _primaryWeapon;
        data.secondaryWeapons = _secondaryWeapon;

        Debug.Log(JsonUtility.ToJson(data));
    }
}
