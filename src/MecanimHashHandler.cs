/*
 * Turns Animator state names set in the Inspector into integer hashes once at startup, then hands
 * those hashes out by gameplay state. PlayerMecanimHash holds one MotionAnimationData per named
 * state plus two lists, and its Init fills every stateHash from its stateName with
 * Animator.StringToHash. MecanimHashHandler owns that data, runs Init in ManagerAwake and indexes
 * the mecAnim list by name. Its getters map an enum value, a crouch flag, a speed or a fire type
 * to one of the cached hashes. Every getter reads stateHash as Init left it, so the getters are
 * meant to be called after ManagerAwake.
 */
using UnityEngine;
using System.Collections.Generic;
using EasyEditor;

[System.Serializable, Groups("Free motion", "Fall motion", "Equip motion", "Weapon motion", "Interaction", "mecAnim")]
public class PlayerMecanimHash {

    [Inspector(group = "Free motion", foldable = true)]
    public MotionAnimationData sIdle;
    public MotionAnimationData sMove;
    public MotionAnimationData sAim;
    public MotionAnimationData s_pAim;
    public MotionAnimationData cFreeMove;
    public MotionAnimationData cAimMove;
    public MotionAnimationData baseState;
    [Space(1)]
    [Inspector(group = "Fall motion", foldable = true)]
    public MotionAnimationData fall;
    public MotionAnimationData longFall;
    public MotionAnimationData shortFall;
    public MotionAnimationData land;
    [Space(1)]
    [Inspector(group = "Equip motion", foldable = true)]
    public MotionAnimationData Equip;
    public MotionAnimationData UnEquip;
    public MotionAnimationData Unarmed;
    [Space(1)]
    [Inspector(group = "Weapon motion", foldable = true)]
    public MotionAnimationData rifleFire;
    public MotionAnimationData revolverFire;
    public MotionAnimationData shotgunFire;
    public MotionAnimationData pistolFire;

    public MotionAnimationData rifleReload;
    public MotionAnimationData revolverReload;
    public MotionAnimationData pistolReload;
    [Space(1)]
    [Inspector(group = "Interaction", foldable = true)]
    public MotionAnimationData driveLoop;

    [Space(1)]
    [Inspector(group = "Death", foldable = true)]
    public List<MotionAnimationData> deathAnims;

    [Space(1)]
    [Inspector(group = "mecAnim", foldable = true)]
    public List<MotionAnimationData> mecAnim;

    /// <summary>
    /// Must run before any hash is read, because stateHash is derived only here from stateName; a
    /// name edited later is not reflected until Init runs again. Every named field and every list
    /// element must be non-null, or its assignment throws.
    /// </summary>
    public void Init()
    {
        //Free motion
        sIdle.stateHash = Animator.StringToHash(sIdle.stateName);
        sMove.stateHash = Animator.StringToHash(sMove.stateName);
        sAim.stateHash = Animator.StringToHash(sAim.stateName);
        s_pAim.stateHash = Animator.StringToHash(s_pAim.stateName);
        cFreeMove.stateHash = Animator.StringToHash(cFreeMove.stateName);
        cAimMove.stateHash = Animator.StringToHash(cAimMove.stateName);
        baseState.stateHash = Animator.StringToHash(baseState.stateName);

        //Fall motion
        fall.stateHash = Animator.StringToHash(fall.stateName);
        longFall.stateHash = Animator.StringToHash(longFall.stateName);
        shortFall.stateHash = Animator.StringToHash(shortFall.stateName);
        land.stateHash = Animator.StringToHash(land.stateName);

        //Equip motion
        Equip.stateHash = Animator.StringToHash(Equip.stateName);
        UnEquip.stateHash = Animator.StringToHash(UnEquip.stateName);
        Unarmed.stateHash = Animator.StringToHash(Unarmed.stateName);

        //Weapon Motion
        rifleFire.stateHash = Animator.StringToHash(rifleFire.stateName);
        revolverFire.stateHash = Animator.StringToHash(revolverFire.stateName);
        shotgunFire.stateHash = Animator.StringToHash(shotgunFire.stateName);
        pistolFire.stateHash = Animator.StringToHash(pistolFire.stateName);

        rifleReload.stateHash = Animator.StringToHash(rifleReload.stateName);
        revolverReload.stateHash = Animator.StringToHash(revolverReload.stateName);
        pistolReload.stateHash = Animator.StringToHash(pistolReload.stateName);

        //Interaction motion
        driveLoop.stateHash = Animator.StringToHash(driveLoop.stateName);

        // Hashing the lists here lets ManagerAwake copy finished hashes into mecHash right
        // afterwards.
        for (int i = 0; i < mecAnim.Count; i++)
        {
            mecAnim[i].stateHash = Animator.StringToHash(mecAnim[i].stateName);
        }

        for (int d = 0; d < deathAnims.Count; d++)
        {
            deathAnims[d].stateHash = Animator.StringToHash(deathAnims[d].stateName);
        }
    }

}

public class MecanimHashHandler : Manager<MecanimHashHandler>
{
    public enum MoveState
    {
        sIdle,
        sMove,
        sAim,
        cFree,
        cAim,
        baseState
    }

    public enum WeaponState
    {
        Unarmed,
        OneHand,
        TwoHand,
        Pistol,
        Rifle
    }

    public enum AirState
    {
        fall,
        shortFall,
        longFall,
        land
    }

    public enum EquipState
    {
        Equip,
        UnEquip,
        Unarmed
    }

    /// <summary>
    /// Name-to-hash lookup for the mecAnim entries, built in ManagerAwake.
    /// </summary>
    public Dictionary<string, int> mecHash;

    [Inspector(rendererType = "InlineClassRenderer")]
    public PlayerMecanimHash playerHash;

    [Space(5)]
    public MecAnim vaultAnim;
    public MecAnim highVault;
    public MecAnim climb;

    protected override void ManagerAwake()
    {
        // Init must come first, because the loop below copies the stateHash values that Init
        // computes.
        playerHash.Init();
        mecHash = new Dictionary<string, int>();
        for (int i = 0; i < playerHash.mecAnim.Count; i++)
        {
            // Dictionary.Add throws on a repeated key, so two mecAnim entries with the same
            // stateName stop the loop at the second one.
            mecHash.Add(playerHash.mecAnim[i].stateName, playerHash.mecAnim[i].stateHash);
        }
    }

    /// <summary>
    /// Returns -1 for any value outside the four named cases, such as an out-of-range integer cast
    /// to AirState.
    /// </summary>
    public int getAirState(AirState _state)
    {
        switch (_state)
        {
            case AirState.fall: return playerHash.fall.stateHash;
            case AirState.shortFall: return playerHash.shortFall.stateHash;
            case AirState.longFall: return playerHash.longFall.stateHash;
            case AirState.land: return playerHash.land.stateHash;
            default: return -1;
        }
    }

    /// <summary>
    /// Returns -1 for any value outside the six named cases.
    /// </summary>
    public int getMovementState(MoveState _state)
    {
        switch (_state)
        {
            case MoveState.sIdle: return playerHash.sIdle.stateHash;
            case MoveState.sMove: return playerHash.sMove.stateHash;
            case MoveState.sAim: return playerHash.sAim.stateHash;
            case MoveState.cFree: return playerHash.cFreeMove.stateHash;
            case MoveState.cAim: return playerHash.cAimMove.stateHash;
            case MoveState.baseState: return playerHash.baseState.stateHash;
            default: return -1;
        }
    }
    
    public int getAimState(bool crouch)
    {
        if (crouch)
            return playerHash.cAimMove.stateHash;
        else
            return playerHash.sAim.stateHash;
    }
    
    /// <summary>
    /// Any speed above zero counts as moving: 0.01 yields sMove, while 0 or a negative speed yields
    /// sIdle.
    /// </summary>
    public int getStandMoveState(float vel)
    {
        if (vel > 0f)
        {
            return playerHash.sMove.stateHash;
        } else
        {
            return playerHash.sIdle.stateHash;
        }
    }
    
    /// <summary>
    /// An EquipState outside the three cases falls back to the UnEquip hash rather than -1.
    /// </summary>
    public int getEquipState(EquipState _state)
    {
        switch (_state)
        {
            case EquipState.Equip: return playerHash.Equip.stateHash;
            case EquipState.UnEquip: return playerHash.UnEquip.stateHash;
            case EquipState.Unarmed: return playerHash.Unarmed.stateHash;
        }

        return playerHash.UnEquip.stateHash;
    }

    /// <summary>
    /// Fire types not listed fall back to the pistol fire hash.
    /// </summary>
    public int Fire(WeaponObject.FireType fireType)
    {
        switch (fireType)
        {
            case WeaponObject.FireType.Revolver: return playerHash.revolverFire.stateHash;
            case WeaponObject.FireType.Pistol: return playerHash.pistolFire.stateHash;
            case WeaponObject.FireType.Rifle: return playerHash.rifleFire.stateHash;
            case WeaponObject.FireType.Shotgun: return playerHash.shotgunFire.stateHash;
        }
        return playerHash.pistolFire.stateHash;
    }

    /// <summary>
    /// Shotgun shares the rifle reload hash, and any other fire type also gets rifleReload.
    /// </summary>
    public int Reload(WeaponObject.FireType fireType)
    {
        switch (fireType)
        {
            case WeaponObject.FireType.Revolver: return playerHash.revolverReload.stateHash;            
            case WeaponObject.FireType.Pistol: return playerHash.pistolReload.stateHash;
            case WeaponObject.FireType.Rifle: return playerHash.rifleReload.stateHash;
            case WeaponObject.FireType.Shotgun: return playerHash.rifleReload.stateHash;
        }

        return playerHash.rifleReload.stateHash;
    }

    public int DeathAnim()
    {
        // The int overload of Random.Range excludes its upper bound, so with three entries a is 0,
        // 1 or 2. An empty list gives 0, and the indexer then throws.
        int a = Random.Range(0, playerHash.deathAnims.Count);
        return playerHash.deathAnims[a].stateHash;
    }

}
