/*
 * Moves a weapon between holster and hand, drives hand IK and upper-body animations, and forwards
 * firing and reloading to a Gun component on the same object. InitializeProxy must run first,
 * since every other method uses the motion controller and gun it stores. Timed steps are scheduled
 * with Invoke by method name and cancelled when the equip state changes, so renaming Holster,
 * unHolster or EnableIK breaks those calls.
 */
using UnityEngine;
using EasyEditor;

public class WeaponObject : MonoBehaviour
{
    public enum FireType
    {
        Revolver,
        Pistol,
        Rifle,
        Shotgun
    }

    public bool usesIK;
    [Visibility("usesIK", true)]
    public Transform ikPosition;

    [Visibility("usesIK", true)]
    public float reloadIkTime = 2.5f;
    public WeaponType weaponType;
    public WeaponObject.FireType fireType;

    private Transform handPosition;
    private Transform holsterPosition;

    private MotionController mController;
    private Gun gun;

    private bool usingIk;
    private PlayerInventory playerInventory;
    private MecanimHashHandler mecHash;

    public void InitializeProxy(PlayerInventory pIven, MotionController _mController, Transform handPos, Transform _holsterPosition, WeaponType _weaponType, int wepIndex, bool _isMine)
    {
        playerInventory = pIven;
        handPosition = handPos;
        mController = _mController;
        holsterPosition = _holsterPosition;

        transform.SetParent(holsterPosition);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        weaponType = _weaponType;
        mecHash = Manager<MecanimHashHandler>.GetInstance();
        gun = GetComponent<Gun>();
        gun.InitializeWeapon(this, _mController.transform, wepIndex, _isMine);
    }

    /// <summary>
    /// Equipping cancels a pending holster so it cannot pull the weapon back, then moves the weapon
    /// to the hand at once or after 0.36 s. Unequipping cancels any reload. From the arm, it
    /// cancels pending hand moves and IK and holsters at once or after 0.41 s; otherwise it snaps
    /// to the holster immediately. Gun selection follows equip in every case.
    /// </summary>
    public void Equip(bool equip, bool hardSet, bool fromArm = false)
    {
        if (equip)
        {
            CancelInvoke("Holster");
            mController.setLeftHandHolder(ikPosition);


            if (hardSet)
            {
                unHolster();
            } else
            {
                Invoke("unHolster", 0.36f);
            }
        } else
        {
            if (gun.isReloading())
            {
                gun.cancelReload();
            }

            if (fromArm)
            {
                CancelInvoke("unHolster");
                CancelInvoke("EnableIK");
                if (hardSet)
                {
                    Holster();
                } else
                {
                    Invoke("Holster", 0.41f);
                }
            } else
            {
                CancelInvoke("unHolster");
                CancelInvoke("EnableIK");

                transform.SetParent(holsterPosition);
                transform.localPosition = Vector3.zero;
                transform.localRotation = Quaternion.identity;
            }

            mController.UseHand_IK(false, true);
        }

        gun.Select(equip);
    }

    public virtual bool Use()
    {
        return FireWeapon();
    }

    public void ProxyReload()
    {
        mController.crossFade(mecHash.Reload(fireType), 0.15f, 4);
    }

    /// <summary>
    /// Plays the fire animation and calls gun.proxyFire without any of the fire-rate or ammo checks
    /// that Use goes through.
    /// </summary>
    public void ProxyUse()
    {
        if (weaponType == WeaponType.Primary)
        {
            mController.crossFade(mecHash.Fire(fireType), 0.05f, 5);
        } else
        {
            mController.crossFade(mecHash.Fire(fireType), 0.05f, 6);
        }

        gun.proxyFire();
    }

    /// <summary>
    /// IK is dropped at once for the reload animation on layer 4. For IK weapons it is restored
    /// after reloadIkTime, which is 2.5 s by default.
    /// </summary>
    public void Reload()
    {
        if (!gun.canReload())
        {
            return;
        }

        playerInventory.WeaponReloading();
        gun.ReloadGun();
        DisableIK(true);
        mController.crossFade(mecHash.Reload(fireType), 0.15f, 4);

        if (usesIK)
        {
            Invoke("EnableIK", reloadIkTime);
        }
    }

    /// <summary>
    /// Skips when the timed EnableIK has already restored IK; otherwise it sets hand IK according
    /// to usesIK.
    /// </summary>
    public void Reloaded()
    {
        if (!usingIk)
        {
            mController.UseHand_IK(usesIK, false);
        }
    }

    public void EnableIK()
    {
        mController.UseHand_IK(true, false);
        usingIk = true;
    }

    public void DisableIK(bool hard = false)
    {
        usingIk = false;
        mController.UseHand_IK(false, hard);
    }

    public void Holster()
    {
        transform.SetParent(holsterPosition);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// IK comes back 0.1 s after the weapon reaches the hand, for IK weapons only.
    /// </summary>
    public void unHolster()
    {
        transform.SetParent(handPosition);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        if (usesIK)
        {
            Invoke("EnableIK", 0.1f);
        } else
        {
            DisableIK(true);
        }
    }

    public void DisableWeapon()
    {
        if (gun.isReloading())
        {
            gun.cancelReload();
        }
    }

    public void ResetWeapon()
    {
        gun.ResetWeapon();
    }

    /// <summary>
    /// The animation plays only if gun.Fire accepted the shot; primary weapons use layer 5 and all
    /// others use layer 6.
    /// </summary>
    bool FireWeapon()
    {
        if (gun.Fire())
        {
            if (weaponType == WeaponType.Primary)
            {
                mController.crossFade(mecHash.Fire(fireType), 0.05f, 5);
            } else
            {
                mController.crossFade(mecHash.Fire(fireType), 0.05f, 6);
            }
            return true;
        }
        return false;
    }
}
