/*
 * Serializable record tying a weapon's name, ID, icon, type and hold state to its object.
 */
using UnityEngine;

[System.Serializable]
public class WeaponGOItem {

	public string Name;
    public string wepID;
	public Sprite icon;

    public WeaponType weaponType;

	[Space(5)]
	public MecanimHashHandler.WeaponState holdState;
	public GameObject weaponGO;
}
