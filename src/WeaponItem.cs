/*
 * Serializable slot; SetItem stores an ID and marks the slot filled.
 */
using UnityEngine;

[System.Serializable]
public class WeaponItem
{
    public string ID;
    public bool hasItem;

    public void SetItem(string _ID)
    {
        ID = _ID;
        hasItem = true;
    }

}
