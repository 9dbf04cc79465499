/*
 * Keeps one player object in step across a Photon match, both for the local owner and for remote
 * copies of it. On the owner, InitializeNetPlayer hooks locomotion and inventory events and
 * forwards each one to the other clients as an OnEvent RPC. A remote copy first calls
 * InitializeRemote, which asks the owner for a state snapshot through getState. The owner answers
 * with InitializeState, which builds the proxy model and sets hasInitProxy. Until that flag is
 * set, Update, LateUpdate and OnEvent do nothing. After that, streamed position, rotation, speed
 * and spine angle drive the proxy's transform and animator each frame.
 */
using UnityEngine;

public class NetworkPlayer : Photon.PunBehaviour
{

    private PhotonTransformViewPositionControl m_PositionControl;
    private PhotonTransformViewRotationControl m_RotationControl;
    private MotionController motionController;
    private PlayerInventory playerInventory;
    private PlayerController playerController;
    private Transform playerTransform;
    private LocomotiveAbility locoAbility;
    private DamageReceiver dmReceiver;

    #region Variables
    [SerializeField]
    private PhotonTransformViewPositionModel m_PositionModel = new PhotonTransformViewPositionModel();
    [SerializeField]
    private PhotonTransformViewRotationModel m_RotationModel = new PhotonTransformViewRotationModel();
    /// <summary>
    /// Public backing field for isDead; death and revive set it on both owner and proxy.
    /// </summary>
    public bool _isDead = false;
    public bool isDead { get { return _isDead; } }
    public bool isDisabled = false;
    private MecanimHashHandler mecHash;
    public float m_TurnAmount;
    public float movementSpeed;
    public float vSpineAngle;
    public bool isAiming;
    public bool isCrouching;
    public float spineAngleSpeed = 5;
    /// <summary>
    /// Stays false on a proxy until InitializeState has built its model, so no frame update or
    /// event reaches an unbuilt character.
    /// </summary>
    private bool hasInitProxy = false;
    /// <summary>
    /// Cleared by DisablePlayer so that the next Revive event on a proxy sets up its team indicator
    /// again.
    /// </summary>
    private bool hasSetTeam = false;
    public OneShotMP.Team myTeam = OneShotMP.Team.None;
    private PhotonView myPhotonView;
    #endregion
    #region MonoCallbacks 

    public void Start()
    {
        // The owner's copy marks itself initialised at once, because only remote copies wait for
        // the getState handshake.
        if (Manager<GameManager>.Instance.isMultiplayer)
        {
            MatchNetworkManager.GetInstance().RegisterNetworkPlayer(photonView.owner.ID, this, photonView.isMine);
            if (photonView.isMine)
                hasInitProxy = true;
        }
    }

    /// <summary>
    /// Builds the transform-sync controllers and caches sibling components; it is shared by the
    /// owner and proxy setup paths.
    /// </summary>
    private void quickInit()
    {
        m_PositionControl = new PhotonTransformViewPositionControl(m_PositionModel);
        m_RotationControl = new PhotonTransformViewRotationControl(m_RotationModel);
        playerInventory = GetComponent<PlayerInventory>();
        playerController = GetComponent<PlayerController>();
        dmReceiver = GetComponent<DamageReceiver>();
        mecHash = Manager<MecanimHashHandler>.GetInstance();
        myPhotonView = photonView;
    }

    /// <summary>
    /// Runs on a remote copy only. It records the team and then asks the owning client, via
    /// getState, for a snapshot sent back to this client's ID.
    /// </summary>
    public void InitializeRemote(OneShotMP.Team pTeam)
    {
        if (photonView.isMine)
            return;
        quickInit();
        myTeam = pTeam;
        photonView.RPC("getState", photonView.owner, PhotonNetwork.player.ID);
    }

    public void InitializeNetPlayer(bool isMultiplayer, OneShotMP.Team pTeam = OneShotMP.Team.None)
    {
        // In single player the PhotonView and this component are destroyed at once, so nothing
        // below runs.
        if (!isMultiplayer)
        {
            playerController = GetComponent<PlayerController>();
            DestroyImmediate(GetComponent<PhotonView>());
            DestroyImmediate(this);
            return;
        }
        quickInit();
        myTeam = pTeam;
        // These reads need playerController to have spawned its model first;
        // PlayerController.InitializeController calls this method after ShareInit.
        playerTransform = playerController.myTransform;
        motionController = playerController.motionController;
        locoAbility = playerController.GetAbility(PlayerController.AbilityType.Locomotive) as LocomotiveAbility;
        // Each subscription forwards a local action to the other clients as an OnEvent RPC;
        // FallEvent sends nothing.
        locoAbility.locoEvents.aimEvent += AimEvent;
        locoAbility.locoEvents.fireAimEvent += FireAimEvent;
        locoAbility.locoEvents.stateChangeEvent += StateEvent;
        locoAbility.locoEvents.fallEvent += FallEvent;
        locoAbility.locoEvents.stopEvent += StopEvent;
        playerInventory.ivenEvents.weaponChangeEvent += SwitchEvent;
        playerInventory.ivenEvents.weaponFireEvent += FireEvent;
        playerInventory.ivenEvents.weaponReloadEvent += ReloadEvent;
    }

    private void Update()
    {
        // Only remote copies that have finished the handshake apply network smoothing; the owner's
        // transform is driven locally.
        if (photonView == null || photonView.isMine || !PhotonNetwork.connected || !hasInitProxy)
        {
            return;
        }
        UpdatePosition();
        UpdatePlayer();
    }

    private void LateUpdate()
    {
        // Rotation is applied in LateUpdate, after Update has moved the position.
        if (photonView == null || photonView.isMine || !PhotonNetwork.connected || !hasInitProxy)
        {
            return;
        }
        UpdateRotation();
    }

    void OpenSpawnPage()
    {
        if (isDisabled)
            return;
        Manager<GameMenu>.Instance.OpenPage(GameMenuSpace.Pages.SpawnMenu);
    }

    /// <summary>
    /// Runs on the owner in answer to InitializeRemote. It packs the current loadout, model, skin,
    /// stance, aim and death state into bytes and sends them only to the caller. A crouching owner
    /// sends stance 0 and any other state sends 1.
    /// </summary>
    [PunRPC]
    public void getState(int callerID)
    {
        byte pWep = (byte)Manager<WeaponManager>.GetInstance().selectedIndex.primarySelection;
        byte sWep = (byte)Manager<WeaponManager>.GetInstance().selectedIndex.secondarySelection;
        byte currWep = (byte)playerInventory.currIndex;
        byte stance = locoAbility.state == LocomotiveAbility.CharacterState.Crouch ? (byte)0 : (byte)1;
        bool isAim = locoAbility.isAiming;
        bool isDead = locoAbility.isDead;
        byte modelIndex = (byte)playerController.ModelIndex;
        byte skinIndex = (byte)playerController.skinIndex;
        // Looks up the requester so that the reply goes to that one player instead of to everyone.
        PhotonPlayer p = PhotonPlayer.Find(callerID);
        myPhotonView.RPC("InitializeState", p, pWep, sWep, currWep, modelIndex, skinIndex, stance, isAim, isDead);
    }

    [PunRPC]
    public void InitializeState(byte pWep, byte sWep, byte currWep, byte charIndex, byte charSkin, byte standCrouch, bool aim, bool dead)
    {
        // The proxy model must be spawned first, because motionController, locoAbility and
        // playerTransform all come from it.
        playerController.ProxyInitialization(charIndex, charSkin);
        motionController = playerController.motionController;
        locoAbility = playerController.GetAbility(PlayerController.AbilityType.Locomotive) as LocomotiveAbility;
        playerTransform = playerController.myTransform;
        playerInventory.generateProxy(pWep, sWep, currWep);
        // A player who is already dead is shown in the death pose and skips the stance and aim
        // setup. hasInitProxy is still set so that a later Revive event can reach this proxy.
        if (dead)
        {
            _isDead = true;
            motionController.crossFade(Manager<MecanimHashHandler>.GetInstance().DeathAnim(), 0.2f, 1, 0);
            motionController.crossFade(mecHash.getStandMoveState(0f), 0.1f, 0);
            hasInitProxy = true;
            return;
        }
        // Applies the received stance byte through the same mapping that OnEvent uses for
        // StateChange.
        bool stand = standCrouch == 0;
        isCrouching = stand;
        ProxyStateChange(!stand, isAiming);
        isAiming = aim;
        motionController.SetAttribute(MotionController.MecanimAttribute.Aiming, isAiming);
        SetAim();
        hasInitProxy = true;
    }

    #endregion
    #region PUN 

    /// <summary>
    /// If the model does not exist yet, nothing is written or read. Otherwise the order is
    /// position, rotation, then animator values, and it must be the same on the writing and the
    /// reading side.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (!playerTransform)
            return;
        m_PositionControl.OnPhotonSerializeView(playerTransform.localPosition, stream, info);
        m_RotationControl.OnPhotonSerializeView(playerTransform.localRotation.eulerAngles.y, stream, info);
        SerializeAnimator(stream);
    }

    private void SerializeAnimator(PhotonStream stream)
    {
        if (stream.isWriting)
        {
            // Speed is sent as a byte, so the fraction is dropped: a moveSpeed of 2.7 arrives as
            // 2.
            stream.SendNext((byte)locoAbility.moveSpeed);
            stream.SendNext(locoAbility.vSpineAngle);
        }
        else
        {
            // Reads must come in the same order as the two SendNext calls above.
            movementSpeed = (byte)stream.ReceiveNext();
            vSpineAngle = (float)stream.ReceiveNext();
        }
    }

    #endregion
    #region Ugly 

    private void UpdatePosition()
    {
        // A dead proxy keeps its position, so incoming updates do not slide the body.
        if (!m_PositionModel.SynchronizeEnabled || isDead)
            return;
        playerTransform.localPosition = m_PositionControl.UpdatePosition(playerTransform.localPosition);
    }

    private void UpdateRotation()
    {
        if (!m_RotationModel.SynchronizeEnabled)
            return;
        // Only the yaw is taken from the network; the x and z angles stay as they are locally.
        Quaternion tr = Quaternion.Euler(new Vector3(playerTransform.localRotation.eulerAngles.x, m_RotationControl.GetYRotation(playerTransform.localRotation.eulerAngles.y), playerTransform.localRotation.eulerAngles.z));
        playerTransform.localRotation = Quaternion.Lerp(playerTransform.localRotation, tr, Time.deltaTime * m_RotationModel.rotSpeed);
        // Turn amount is the remaining angle scaled by 1/60, so a 30° gap gives 0.5. Its sign
        // follows whether the current yaw is below the target yaw.
        m_TurnAmount = Quaternion.Angle(playerTransform.localRotation, tr) / 60;
        m_TurnAmount *= playerTransform.localRotation.eulerAngles.y <= tr.eulerAngles.y ? 1 : -1;
        // The spine angle eases toward the streamed value at a fixed rate of 5 per second of frame
        // time.
        locoAbility.vSpineAngle = Mathf.LerpAngle(locoAbility.vSpineAngle, vSpineAngle, Time.deltaTime * 5);
        locoAbility.SetSpine(locoAbility.vSpineAngle);
    }

    private void UpdatePlayer()
    {
        if (isDead || isDisabled)
            return;
        // When not aiming, the streamed speed and the derived turn amount drive locomotion. When
        // aiming, strafe values come from projecting the movement direction onto the body axes.
        if (!isAiming)
        {
            motionController.SetAttribute(MotionController.MecanimAttribute.forwardAmount, movementSpeed, 0.03f);
            motionController.SetAttribute(MotionController.MecanimAttribute.turnAmount, m_TurnAmount, 0.3f);
        }
        else
        {
            // Moving straight ahead gives forward 1 and horizontal 0, so Vertical receives 0 and
            // Horizontal receives -1.
            float forward = Vector3.Dot(playerTransform.forward, m_PositionControl.moveDirection.normalized);
            float horizontal = Vector3.Dot(playerTransform.right, m_PositionControl.moveDirection.normalized);

            motionController.SetAttribute(MotionController.MecanimAttribute.Vertical, horizontal, 0.1f);
            motionController.SetAttribute(MotionController.MecanimAttribute.Horizontal, -forward, 0.1f);
        }
    }

    public void SetIndicator()
    {
        playerController.SetIndicator();
    }

    /// <summary>
    /// Does nothing to the model before the proxy is initialised, though hasSetTeam is still
    /// cleared.
    /// </summary>
    public void DisablePlayer()
    {
        hasSetTeam = false;
        if (!hasInitProxy)
            return;
        isDisabled = true;
        playerController.DisableHitBox(true);
        playerController.DisablePlayer(true, myPhotonView.isMine);
    }

    /// <summary>
    /// Runs on the owner. It re-enables a disabled player, moves it to the spawn position, and
    /// broadcasts that position as the Revive event content before restoring health and abilities
    /// locally.
    /// </summary>
    public void Revive(Vector3 position)
    {
        byte eventcode = (byte)PlayerNetworkEvents.Revive;
        if(isDisabled)
        {
            isDisabled = false;
            playerController.DisablePlayer(false, true);
        }
        if (!hasSetTeam)
        {
           
            hasSetTeam = true;
        }
        _isDead = false;
        object content = position;
        playerTransform.position = position;
        myPhotonView.RPC("OnEvent", PhotonTargets.Others, eventcode, content);
        dmReceiver.Revive();
        playerController.Revive();
        Manager<GameMenu>.Instance.OpenPage(GameMenuSpace.Pages.GamePlayMenu);
    }
    #endregion
    #region OnEvents 

    /// <summary>
    /// The amount is sent as a single byte, so 12.8 damage is broadcast as 12.
    /// </summary>
    public void OnDamage(float amount)
    {
        byte eventcode = (byte)PlayerNetworkEvents.OnDamage;
        byte[] content = { (byte)amount };
        myPhotonView.RPC("OnEvent", PhotonTargets.Others, eventcode, content);
    }

    /// <summary>
    /// Marks the player dead, switches it to the Dead ability, tells the others, and opens the
    /// spawn menu after 5 seconds unless the player has been disabled by then.
    /// </summary>
    public void OnDeath(int deadOrAlive)
    {
        byte eventcode = (byte)PlayerNetworkEvents.OnDead;
        _isDead = true;
        playerController.Disable(true);
        myPhotonView.RPC("OnEvent", PhotonTargets.Others, eventcode, null);
        Invoke("OpenSpawnPage", 5);
    }

    void AimEvent(int value)
    {
        byte code = (byte)PlayerNetworkEvents.AimEvent;
        bool val = value != 0;
        myPhotonView.RPC("OnEvent", PhotonTargets.Others, code, val);
    }

    /// <summary>
    /// Fire-triggered aiming reuses the AimEvent code, so proxies handle both through the AimEvent
    /// case.
    /// </summary>
    void FireAimEvent(int value)
    {
        AimEvent(value);
    }

    void StateEvent(int value)
    {
        byte code = (byte)PlayerNetworkEvents.StateChange;
        byte[] content = { (byte)value };
        myPhotonView.RPC("OnEvent", PhotonTargets.Others, code, content);
    }

    void FallEvent(int value)
    {
    }

    void StopEvent(int value)
    {
        byte code = (byte)PlayerNetworkEvents.StopEvent;
        byte[] content = { (byte)value };
        myPhotonView.RPC("OnEvent", PhotonTargets.Others, code, content);
    }

    void SwitchEvent(int currentWeapon)
    {
        byte code = (byte)PlayerNetworkEvents.WeaponSwitchEvent;
        byte[] content = { (byte)currentWeapon };
        myPhotonView.RPC("OnEvent", PhotonTargets.Others, code, content);
    }

    void FireEvent(int value)
    {
        byte code = (byte)PlayerNetworkEvents.FireEvent;
        myPhotonView.RPC("OnEvent", PhotonTargets.Others, code, null);
    }

    void ReloadEvent(int value)
    {
        byte code = (byte)PlayerNetworkEvents.ReloadEvent;
        myPhotonView.RPC("OnEvent", PhotonTargets.Others, code, null);
    }

    /// <summary>
    /// Receives events from the owner. Content is a byte[] for stance, stop, weapon switch and
    /// damage, a bool for aim, a Vector3 for revive, and null otherwise. All events are ignored
    /// until InitializeState has run.
    /// </summary>
    [PunRPC]
    void OnEvent(byte eventcode, object content = null)
    {
        PlayerNetworkEvents ev = (PlayerNetworkEvents)eventcode;
        if (!hasInitProxy)
            return;
        switch (ev)
        {
            case PlayerNetworkEvents.StateChange:
                byte[] stance = (byte[])content;
                // This uses the same byte mapping as InitializeState, and ProxyStateChange
                // receives the negation of this test as its stand flag.
                bool stand = stance[0] == 0;
                isCrouching = stand;
                ProxyStateChange(!stand, isAiming);
                break;
            case PlayerNetworkEvents.SprintEvent:
                break;
            case PlayerNetworkEvents.AimEvent:
                if (!hasInitProxy)
                    return;
                bool aim = (bool)content;
                isAiming = aim;
                motionController.SetAttribute(MotionController.MecanimAttribute.Aiming, isAiming);
                SetAim();
                break;
            case PlayerNetworkEvents.FireAimEvent:
                if (!hasInitProxy)
                    return;
                bool fireaim = (bool)content;
                isAiming = fireaim;
                motionController.SetAttribute(MotionController.MecanimAttribute.Aiming, fireaim);
                SetAim();
                break;
            case PlayerNetworkEvents.fallEvent:
                break;
            case PlayerNetworkEvents.FireEvent:
                if (!hasInitProxy)
                    return;
                playerInventory.ProxyUse();
                break;
            case PlayerNetworkEvents.StopEvent:
                if (!hasInitProxy)
                    return;
                byte[] stopdata = (byte[])content;
                motionController.StopMovement(stopdata[0]);
                break;

            case PlayerNetworkEvents.ReloadEvent:
                if (!hasInitProxy)
                    return;
                playerInventory.ProxyReload();
                break;
            case PlayerNetworkEvents.WeaponSwitchEvent:
                if (!hasInitProxy)
                    return;
                byte[] switchdata = (byte[])content;
                playerInventory.ProxySelect(switchdata[0]);
                break;
            case PlayerNetworkEvents.OnDamage:
                byte[] damageData = (byte[])content;
                Debug.Log("Damage: " + damageData[0]);
                break;
            case PlayerNetworkEvents.OnDead:
                _isDead = true;
                motionController.crossFade(Manager<MecanimHashHandler>.GetInstance().DeathAnim(), 0.2f, 1, 0);
                motionController.crossFade(mecHash.getStandMoveState(0f),0.1f, 0);
                break;
            // The model is reactivated before anything else, in case DisablePlayer hid it. A
            // previously disabled proxy reloads its team from the match manager and gets its
            // hitboxes back.
            case PlayerNetworkEvents.Revive:
                if (!playerTransform.gameObject.activeInHierarchy)
                    playerTransform.gameObject.SetActive(true);
                if (isDisabled)
                {
                    isDisabled = false;
                    isCrouching = false;
                    isAiming = false;
                    myTeam = MatchNetworkManager.GetInstance().getPlayerTeam(myPhotonView.ownerId);
                    playerController.DisableHitBox(false);
                }
                if (!hasSetTeam)
                {
                    playerController.SetIndicator();
                    hasSetTeam = true;
                }
                isCrouching = false;
                _isDead = false;
                isAiming = false;
                motionController.SetAttribute(MotionController.MecanimAttribute.Aiming, isAiming);
                ProxyStateChange(true, false);
                playerTransform.position = (Vector3)content;
                // The base movement state plays on layer 1 with no blend, replacing the death pose
                // that was cross-faded on that layer.
                motionController.crossFade(Manager<MecanimHashHandler>.GetInstance().getMovementState(MecanimHashHandler.MoveState.baseState),0.0f,1);
                dmReceiver.Revive();
                break;
        }
    }

    /// <summary>
    /// Applies isAiming to the weapon and then picks the animation. When aim ends, ProxyStateChange
    /// gets the negation of isCrouching as its stand flag.
    /// </summary>
    void SetAim()
    {
        playerInventory.AimWeapon(isAiming);
        if (!isAiming)
        {
            ProxyStateChange(!isCrouching, false);
        }
        else
        {
            motionController.crossFade(mecHash.getAimState(isCrouching), 0.1f, 0);
        }
    }

    /// <summary>
    /// Sets the Crouch parameter and then chooses one of four states from stand and aiming. A
    /// standing proxy that is not aiming picks its state from the current sync movement magnitude.
    /// </summary>
    void ProxyStateChange(bool stand, bool aiming)
    {
        motionController.SetAttribute(MotionController.MecanimAttribute.Crouch, !stand);
        if (stand)
        {
            if (aiming)
            {
                motionController.crossFade(mecHash.getMovementState(MecanimHashHandler.MoveState.sAim), 0.1f, 0);
            }
            else
            {
                motionController.crossFade(mecHash.getStandMoveState(m_PositionControl.moveDirection.magnitude), 0.1f, 0);
            }
        }
        else
        {

            if (aiming)
                motionController.crossFade(mecHash.getAimState(true), 0.15f, 0);
            else
                motionController.crossFade(mecHash.getMovementState(MecanimHashHandler.MoveState.cFree), 0.1f, 0);
        }
    }
    #endregion

}
