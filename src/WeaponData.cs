/*
 * Serializable weapon records. WeaponInfo joins Inspector assets with a WeaponData id and unlock
 * pair and with gunData stats; the smaller classes are the shapes used for saves and server title
 * data, such as the WeaponGunData entries that AuthManager collects from GAMEDATA.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EasyEditor;

[Serializable]
public class WeaponInfo
{
    public string WeaponName;
    public WeaponType weaponType;

    [Space(1f)]
    [Header("Data")]
    public WeaponData wepData;

    [Space(2f)]
    public gunData GunData;

    [Space(1f)]
    [Header("Prefabs")]
    public GameObject weaponObject;
    [Tooltip("Menu Object")]
    public GameObject weaponGO;
    public Sprite WeaponImage;

    /// <summary>
    /// Formats as "name : id", e.g. "Rifle : w01".
    /// </summary>
    public override string ToString()
    {
        return WeaponName + " : " + wepData.weaponID;
    }
}
//For save data and server;
[Serializable]
public class WeaponData
{
    public string weaponID;
    public bool unlocked;

    /// <summary>
    /// Sets the flag either way, so Unlock(false) locks the weapon again.
    /// </summary>
    public void Unlock(bool val)
    {
        unlocked = val;
    }
}

//For save data and server;
[Serializable]
public class WeaponSaveData
{
    public WeaponSelection selectedWeapons;
    public List<WeaponData> allWeaponData;
}

[Serializable]
public class WeaponGunData
{
    public string weaponID;
    public gunData GunData;
}

[Serializable]
public class WeaponSelection
{
    public string primarySelection;
    public string secondarySelection;
}

[Serializable]
public class WeaponIndexSelection
{
    /// <summary>
    /// Holds list positions, where WeaponSelection holds weapon ids.
    /// </summary>
    public int primarySelection;
    public int secondarySelection;
}

[Serializable]
public class GunSaveData
{
    public string ID;
    public gunData data;
}

/// <summary>
/// Per-weapon stats; the field initializers give the values used when a gunData is created in code,
/// such as a cost of 2000 and 50 rounds per clip.
/// </summary>
[Serializable]
public class gunData
{

    public int weaponCost = 2000;

    //BASE STATS
    public int weaponDamage = 10;
    public float fireRate = .1f;
    public float range = 80f;
    public int roundsPerClip = 50;
    public int ammoReserve = 200;

    public float kickAmount = 10;
    public float reloadTime = 2.5f;

    [Space(1.5f)]
    [Header("Accuracy")]
    //RANDOMNESS
    public float accuracy = 1f;

    //SHOTGUN
    [Space(1.5f)]
    [Header("Shotgun")]
    public int pelletCount = 8;

}
