/*
 * Spawns a character model under transformHolder and wires it to this object's inventory, damage
 * receiver, network component and abilities, for either the local player or a network proxy.
 * InitializeController sets up the local player: it adds the camera, the damage callbacks and the
 * network event forwarding, then starts in Locomotive. ProxyInitialization, reached from
 * NetworkPlayer.InitializeState, sets up a remote copy with a team indicator and proxy hitboxes.
 * Abilities are stored by AbilityType index and switched one at a time through SetAbility. Button
 * input selects abilities only on an initialised local player.
 */
using UnityEngine;
using System.Collections.Generic;
using ControlFreak2;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// The values double as indexes into allAbilites: Locomotive 0, Combat 1, Dead 2.
    /// </summary>
    public enum AbilityType
    {
        Locomotive,
        Combat,
        Dead
    }
    /// <summary>
    /// Ties a ControlFreak2 button to the ability that pressing it should select.
    /// </summary>
    [System.Serializable]
    public class InputEvent
    {
        public string buttonName;
        public AbilityType ability;
        public List<string> methodCall;
    }

    #region Fields
    public Transform abilityHolder;
    public Transform transformHolder;
    public Transform myTransform;
    public Transform cameraTarget;
    public HitboxController hitboxController;
    public List<Ability> allAbilites;
    public List<InputEvent> inputEvents;
    public TeamIndicator _teamIndicator;
    [HideInInspector]
    public Ability currentAbility;
    [HideInInspector]
    public CharacterController characterController;
    [HideInInspector]
    public MotionController motionController;
    private Animator _anim;
    private PlayerInventory playerInventory;
    private NetworkPlayer netPlayer;
    private DamageReceiver damageReceiver;
    private CharacterInfo characterInfo;
    public AbilityType currentAbilityType = AbilityType.Locomotive;
    private CameraRig camRig;
    private bool hasInit = false;
    /// <summary>
    /// Set by ProxyInitialization. It stops input handling here and limits hitbox and indicator
    /// changes to remote copies.
    /// </summary>
    private bool isProxy = false;
    #endregion
    #region player properties 

    public int ModelIndex { get; set; }
    public int skinIndex { get; set; }
    public int beardIndex { get; set; }
    #endregion

    #region mono callbacks 

    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        if (!hasInit || isProxy)
            return;
        // The first pressed button whose ability passes AbilityCheck and is not already current
        // wins, and the rest of the list is skipped for this frame.
        for (int i = 0; i < inputEvents.Count; i++)
        {
            if (CF2Input.GetButtonDown(inputEvents[i].buttonName))
            {
                bool check = allAbilites[(int)inputEvents[i].ability].AbilityCheck();
                if (currentAbility != getAbility(inputEvents[i].ability) && check)
                {
                    SetAbility(inputEvents[i].ability);
                    break;
                }
            }
        }
    }
    #endregion

    #region player methods 
    /// <summary>
    /// Reads the selected character and skin from CharacterManager and spawns that model. ShareInit
    /// must come before the event hooks and network setup, which all use the components it caches.
    /// StartAbility then activates Locomotive.
    /// </summary>
    public void InitializeController(OneShotMP.Team pTeam = OneShotMP.Team.None)
    {
        int selection = Manager<CharacterManager>.GetInstance().selectedIndex;
        ModelIndex = Manager<CharacterManager>.GetInstance().allCharacters[selection].modelIndex;
        skinIndex = Manager<CharacterManager>.GetInstance().allCharacters[selection].matIndex;
        beardIndex = -1;
        GameObject player = Manager<CharacterManager>.GetInstance().characterObject[ModelIndex].playerGO;
        myTransform = Instantiate(player).transform;
        myTransform.parent = transformHolder;
        myTransform.localPosition = Vector3.zero;
        myTransform.localRotation = Quaternion.identity;
        myTransform.localScale = Vector3.one;
        myTransform.gameObject.layer = 10;
        ShareInit();
        damageReceiver.onDeath += OnDeath;
        damageReceiver.OnDamaged += OnDamage;
        hitboxController.InitializePlayerHitbox(false, this, damageReceiver, netPlayer);
        hasInit = true;
        isProxy = false;
        netPlayer.InitializeNetPlayer(true, pTeam);
        camRig.SetTargetTransform(characterInfo.cameraTransform);
        camRig.SetActive(true);
        Manager<bl_IndicatorManager>.GetInstance().SetLocalPlayer(myTransform);
        StartAbility();
    }

    /// <summary>
    /// Spawns the model chosen by the owner. The team indicator compares the local owner's team
    /// with netPlayer.myTeam, which InitializeRemote set earlier.
    /// </summary>
    public void ProxyInitialization(int _modelIndex, int _skinIndex)
    {
        ModelIndex = _modelIndex;
        skinIndex = _skinIndex;
        beardIndex = -1;
        GameObject player = Manager<CharacterManager>.GetInstance().characterObject[ModelIndex].playerGO;
        myTransform = Instantiate(player).transform;
        myTransform.parent = transformHolder;
        myTransform.localPosition = Vector3.zero;
        myTransform.localRotation = Quaternion.identity;
        myTransform.localScale = Vector3.one;
        myTransform.gameObject.layer = 10;
        ShareInit();
        _teamIndicator.Init(MatchNetworkManager.GetInstance().OwnerPlayersTeam == netPlayer.myTeam, myTransform);
        playerInventory.InitializeInventory(motionController, this);
        damageReceiver.MasterInit(myTransform);
        hitboxController.InitializePlayerHitbox(true, this, damageReceiver, netPlayer);
        isProxy = true;
        hasInit = true;
    }

    /// <summary>
    /// Caches the spawned model's components, gives the damage receiver 100, and rebuilds
    /// allAbilites from abilityHolder's children.
    /// </summary>
    private void ShareInit()
    {
        _anim = GetComponent<Animator>();
        characterInfo = myTransform.GetComponent<CharacterInfo>();
        characterInfo.SetSkin(ModelIndex, skinIndex, beardIndex);
        characterController = myTransform.GetComponent<CharacterController>();
        motionController = myTransform.GetComponent<MotionController>();
        motionController.Initialize(this);
        playerInventory = GetComponent<PlayerInventory>();
        netPlayer = GetComponent<NetworkPlayer>();
        damageReceiver = GetComponent<DamageReceiver>();
        damageReceiver.Initialize(100);
        playerInventory.InitializeInventory(motionController, this);
        damageReceiver.MasterInit(myTransform);
        camRig = CameraRig.GetInstance();
        allAbilites = new List<Ability>();
        for (int i = 0; i < abilityHolder.childCount; i++)
        {
            Ability ab = abilityHolder.GetChild(i).GetComponent<Ability>();
            // List.Insert throws if the index is greater than Count, so the children must come in
            // an order that keeps each insert valid, such as Locomotive, Combat, Death. Children
            // of any other ability type are initialised but not listed.
            if (ab.GetType() == typeof(LocomotiveAbility))
            {
                allAbilites.Insert(0, ab);
            }
            else if (ab.GetType() == typeof(CombatAbility))
            {
                allAbilites.Insert(1, ab);
            }
            else if (ab.GetType() == typeof(DeathAbility))
            {
                allAbilites.Insert(2, ab);
            }
            ab.Initialize(this, motionController,playerInventory);
        }
        camRig = CameraRig.GetInstance();
    }

    void StartAbility()
    {
        if (allAbilites.Count > 0)
        {
            SetAbility();
        }
    }

    public void EnableController(bool val)
    {
        characterController.enabled = val;
    }

    /// <summary>
    /// Deactivates the current ability before activating the new one, so at most one is active
    /// through this method. With no argument it selects Locomotive.
    /// </summary>
    public void SetAbility(AbilityType abType = AbilityType.Locomotive)
    {
        if (currentAbility != null)
            currentAbility.SetActive(false);
        allAbilites[(int)abType].SetActive(true);
        currentAbility = allAbilites[(int)abType];
        currentAbilityType = abType;
    }

    public Ability GetAbility(AbilityType abType = AbilityType.Locomotive)
    {
        return allAbilites[(int)abType];
    }

    public AbilityType getCurrentAbility()
    {
        return currentAbilityType;
    }

    /// <summary>
    /// The indicator is shown as a teammate only on a proxy that is on the local owner's team.
    /// </summary>
    public void SetIndicator()
    {
        _teamIndicator.Init(MatchNetworkManager.GetInstance().OwnerPlayersTeam == netPlayer.myTeam && isProxy, myTransform);
    }

    public void DisableHitBox(bool disable)
    {
        if (!isProxy)
            return;
        hitboxController.Disable(disable, netPlayer);
    }

    /// <summary>
    /// When enabling, the model is shown before ResetAbility runs; when disabling, it is hidden
    /// afterward. ResetAbility therefore always runs on an active model. Only the owner toggles
    /// every ability.
    /// </summary>
    public void DisablePlayer(bool disable, bool owner)
    {
        if (!disable)
            myTransform.gameObject.SetActive(true);
        if (owner)
        {
            for (int i = 0; i < allAbilites.Count; i++)
                allAbilites[i].Disable(disable);
        }
        getAbility(AbilityType.Locomotive).ResetAbility(owner);
        if (disable)
            myTransform.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shuts the inventory, switches to the Dead ability when dead is set, and resets locomotion
    /// with the owner flag (true unless this is a proxy).
    /// </summary>
    public void Disable(bool dead = false)
    {
        playerInventory.DisableInven(true);
        if (dead)
        {
            SetAbility(AbilityType.Dead);
        }
        getAbility(AbilityType.Locomotive).ResetAbility(!isProxy);
    }

    public void Revive()
    {
        playerInventory.DisableInven(false);
        SetAbility();
    }

    #endregion

    #region Ugly 

    private Ability getAbility(AbilityType abType)
    {
        return allAbilites[(int)abType];
    }

    /// <summary>
    /// The damage receiver callbacks reach the network only in multiplayer, where NetworkPlayer
    /// broadcasts them.
    /// </summary>
    private void OnDeath()
    {
        if (Manager<GameManager>.Instance.isMultiplayer)
        {
            netPlayer.OnDeath(0);
        }
    }

    private void OnDamage(float amount)
    {
        if (Manager<GameManager>.Instance.isMultiplayer)
        {
            netPlayer.OnDamage(amount);
        }
    }
    #endregion

}
