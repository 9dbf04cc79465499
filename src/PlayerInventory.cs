using UnityEngine;
using ControlFreak2;

/// <summary>
/// The player's two guns, slot 0 primary and slot 1 secondary. The owner's come from the loadout;
/// it fires and reloads from the Fire and Reload buttons and switches by the SlideSelector. A
/// remote copy gets the owner's guns through generateProxy and replays what the owner sends.
/// </summary>
public class PlayerInventory : Photon.MonoBehaviour
{
    public class InventoryEvents
    {
        public delegate void intEvent(int value);
        public intEvent weaponChangeEvent;
        public intEvent weaponFireEvent;
        public intEvent weaponReloadEvent;
    }

    // Objects under the character model the guns are carried on.
    public string handName = "WeaponHand";
    public string primaryHolsterName = "PrimaryHolster";
    public string secondaryHolsterName = "SecondaryHolster";

    // Not serialized, so each instantiated player gets its own events.
    [System.NonSerialized]
    public InventoryEvents ivenEvents = new InventoryEvents();
    [HideInInspector]
    public int currIndex;

    private WeaponObject[] weapons;
    private MotionController motionController;
    private bool isOwner;
    private bool isDisabled;

    void Update()
    {
        // The model is inactive while the match is over.
        if (!isOwner || isDisabled || !motionController.gameObject.activeInHierarchy)
            return;
        if (CF2Input.GetButtonDown("Fire") && weapons[currIndex].Use())
            Raise(ivenEvents.weaponFireEvent, currIndex);
        if (CF2Input.GetButtonDown("Reload"))
            weapons[currIndex].Reload();
    }

    /// <summary>
    /// Called once for the owner and twice for a remote copy, which waits for generateProxy.
    /// </summary>
    public void InitializeInventory(MotionController _motionController, PlayerController _playerController)
    {
        motionController = _motionController;
        if (weapons != null || !photonView.isMine)
            return;
        isOwner = true;
        WeaponIndexSelection selection = Manager<WeaponManager>.GetInstance().selectedIndex;
        CreateWeapons(selection.primarySelection, selection.secondarySelection, 0, true);
        SlideSelector selector = Manager<SlideSelector>.GetInstance();
        selector.onSelectorChange += OnSelectorChange;
        selector.onTap += SwitchWeapon;
        selector.InitializeSelectorImage(selection.primarySelection, selection.secondarySelection);
        selector.SetSelectorIndex(currIndex + 1);
    }

    public void generateProxy(byte primary, byte secondary, byte current)
    {
        CreateWeapons(primary, secondary, current, false);
    }

    public void ProxyUse()
    {
        weapons[currIndex].ProxyUse();
    }

    public void ProxyReload()
    {
        weapons[currIndex].ProxyReload();
    }

    public void ProxySelect(byte index)
    {
        Select(index);
    }

    /// <summary>
    /// Called by the current WeaponObject when a reload starts.
    /// </summary>
    public void WeaponReloading()
    {
        Raise(ivenEvents.weaponReloadEvent, currIndex);
    }

    public void AimWeapon(bool aim)
    {
        // The arm's aim pose lives on its own layer.
        motionController.SetLayerWeight((int)MotionController.CharacterLayer.RightArm, aim ? 1f : 0f);
    }

    /// <summary>
    /// Disabled on death; enabled again on revive with full ammo.
    /// </summary>
    public void DisableInven(bool disable)
    {
        isDisabled = disable;
        for (int i = 0; i < weapons.Length; i++)
        {
            if (disable)
                weapons[i].DisableWeapon();
            else
                weapons[i].ResetWeapon();
        }
        // Equipping again shows the refilled ammo.
        if (!disable)
            weapons[currIndex].Equip(true, true);
    }

    private void CreateWeapons(int primary, int secondary, int current, bool mine)
    {
        Transform model = motionController.transform;
        Transform hand = FindChild(model, handName);
        weapons = new WeaponObject[2];
        weapons[0] = CreateWeapon(primary, true, hand, FindChild(model, primaryHolsterName), mine);
        weapons[1] = CreateWeapon(secondary, false, hand, FindChild(model, secondaryHolsterName), mine);
        currIndex = current;
        weapons[1 - currIndex].Equip(false, true);
        weapons[currIndex].Equip(true, true);
        motionController.SetAttribute(MotionController.MecanimAttribute.WeaponIndex, currIndex);
    }

    private WeaponObject CreateWeapon(int index, bool primary, Transform hand, Transform holster, bool mine)
    {
        GameObject prefab = Manager<WeaponManager>.GetInstance().GetWeapon(index, primary);
        WeaponObject weapon = Instantiate(prefab).GetComponent<WeaponObject>();
        weapon.InitializeProxy(this, motionController, hand, holster, primary ? WeaponType.Primary : WeaponType.Secondary, index, mine);
        // Fills the clip now: Gun.Start comes a frame later, after Equip has shown the ammo.
        weapon.ResetWeapon();
        return weapon;
    }

    private void OnSelectorChange(bool next)
    {
        // With two guns, either way swaps them.
        SwitchWeapon();
    }

    private void SwitchWeapon()
    {
        if (isDisabled)
            return;
        Select(1 - currIndex);
        Manager<SlideSelector>.GetInstance().SetSelectorIndex(currIndex + 1);
        Raise(ivenEvents.weaponChangeEvent, currIndex);
    }

    private void Select(int index)
    {
        if (index == currIndex)
            return;
        weapons[currIndex].Equip(false, false, true);
        currIndex = index;
        weapons[currIndex].Equip(true, false);
        motionController.SetAttribute(MotionController.MecanimAttribute.WeaponIndex, currIndex);
        motionController.crossFade(Manager<MecanimHashHandler>.GetInstance().getEquipState(MecanimHashHandler.EquipState.Equip), 0.1f, (int)MotionController.CharacterLayer.Arm);
    }

    private static Transform FindChild(Transform parent, string childName)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == childName)
                return child;
            Transform found = FindChild(child, childName);
            if (found != null)
                return found;
        }
        return null;
    }

    private static void Raise(InventoryEvents.intEvent e, int value)
    {
        if (e != null)
            e(value);
    }
}
