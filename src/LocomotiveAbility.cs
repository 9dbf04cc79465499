using UnityEngine;
using ControlFreak2;

/// <summary>
/// Free movement: the stick moves the character relative to the camera's yaw, Aim and Crouch
/// toggle, and firing from the hip raises the aim pose for a moment. The CharacterController is
/// moved with moveSpeed (root motion stays off). Every change NetworkPlayer must send to the other
/// clients goes out through locoEvents.
/// </summary>
public class LocomotiveAbility : Ability
{
    public enum CharacterState
    {
        Stand,
        Crouch
    }

    /// <summary>
    /// What NetworkPlayer sends on. stateChangeEvent: 0 crouch, 1 stand; aim events: 1 on, 0 off;
    /// fallEvent: 1 falling, 0 landed; stopEvent: the forward amount the character stopped from.
    /// </summary>
    public class LocomotiveEvents
    {
        public delegate void intEvent(int value);
        public intEvent aimEvent;
        public intEvent fireAimEvent;
        public intEvent stateChangeEvent;
        public intEvent fallEvent;
        public intEvent stopEvent;
    }

    // Metres a second at full stick, standing free; slowSpeed while aiming or crouching.
    public float runSpeed = 4f;
    public float slowSpeed = 2f;
    public float turnSpeed = 10f;
    // Seconds the aim pose stays up after a shot fired without aiming.
    public float fireAimTime = 1f;
    public Vector3 cameraOffset = new Vector3(0.5f, 0f, -3f);
    public Vector3 aimCameraOffset = new Vector3(0.6f, 0f, -1.5f);

    // Not serialized, so each instantiated player gets its own events.
    [System.NonSerialized]
    public LocomotiveEvents locoEvents = new LocomotiveEvents();
    [HideInInspector]
    public CharacterState state = CharacterState.Stand;
    [HideInInspector]
    public bool isAiming;
    // Current ground speed; it is also the animator's forwardAmount, here and on the proxies.
    [HideInInspector]
    public float moveSpeed;
    [HideInInspector]
    public float vSpineAngle;

    public bool isDead
    {
        get { return playerController.getCurrentAbility() == PlayerController.AbilityType.Dead; }
    }

    private MecanimHashHandler mecHash;
    private Transform spine;
    private Quaternion spineRest;
    private bool fireAiming;
    private float fireAimEnd;
    private bool falling;
    private float airTime;

    protected override void Init()
    {
        mecHash = Manager<MecanimHashHandler>.GetInstance();
        spine = motionController.getBoneTransform(HumanBodyBones.Spine);
        if (spine != null)
            spineRest = spine.localRotation;
    }

    protected override void AbilityEnabled()
    {
        motionController.applyRootMotion(false);
        SetCameraOffset(isAiming ? aimCameraOffset : cameraOffset);
        motionController.crossFade(MoveStateHash(), 0.1f, 0);
    }

    protected override void AbilityDisabled()
    {
        moveSpeed = 0;
        motionController.SetAttribute(MotionController.MecanimAttribute.forwardAmount, 0f);
        if (fireAiming)
            EndFireAim();
    }

    protected override void UpdateAbility()
    {
        if (CF2Input.GetButtonDown("Aim"))
            SetAim(!isAiming);
        if (CF2Input.GetButtonDown("Crouch"))
            SetState(state == CharacterState.Crouch ? CharacterState.Stand : CharacterState.Crouch);
        if (CF2Input.GetButtonDown("Fire") && !isAiming)
            StartFireAim();
        else if (fireAiming && Time.time > fireAimEnd)
            EndFireAim();
        Move();
    }

    protected override void LateUpdateAbility()
    {
        // The rig pitches its pivot; positive looks down.
        vSpineAngle = Mathf.DeltaAngle(0f, camPivot.localEulerAngles.x);
        SetSpine(vSpineAngle);
    }

    public override void ResetAbility(bool isOwner)
    {
        isAiming = false;
        fireAiming = false;
        falling = false;
        state = CharacterState.Stand;
        moveSpeed = 0;
        motionController.ResetALL();
        if (isOwner)
        {
            playerInventory.AimWeapon(false);
            Manager<GameMenu>.GetInstance().crossHair.ShowCrosshair(false);
        }
    }

    public void SetSpine(float angle)
    {
        // Turned from the rest pose about the bone's x axis, so repeated calls do not add up.
        if (spine != null)
            spine.localRotation = spineRest * Quaternion.Euler(angle, 0f, 0f);
    }

    private void Move()
    {
        Vector3 stick = new Vector3(CF2Input.GetAxis("Horizontal"), 0f, CF2Input.GetAxis("Vertical"));
        if (stick.magnitude > 1f)
            stick = stick.normalized;
        Quaternion camYaw = Quaternion.Euler(0f, cameraTransform.eulerAngles.y, 0f);
        Vector3 direction = camYaw * stick;
        bool aimPose = isAiming || fireAiming;
        float previousSpeed = moveSpeed;
        moveSpeed = stick.magnitude * (aimPose || state == CharacterState.Crouch ? slowSpeed : runSpeed);

        // Aiming faces the camera's way, free movement the way it goes.
        float turn = 0f;
        if (aimPose || direction != Vector3.zero)
        {
            Quaternion facing = aimPose ? camYaw : Quaternion.LookRotation(direction);
            turn = Mathf.DeltaAngle(myTransform.eulerAngles.y, facing.eulerAngles.y);
            myTransform.rotation = Quaternion.Slerp(myTransform.rotation, facing, turnSpeed * Time.deltaTime);
        }
        motionController.SetAttribute(MotionController.MecanimAttribute.turnAmount, turn / 60f, 0.3f);
        if (aimPose)
        {
            // The same axes NetworkPlayer gives the proxies while aiming.
            motionController.SetAttribute(MotionController.MecanimAttribute.Vertical, stick.x, 0.1f);
            motionController.SetAttribute(MotionController.MecanimAttribute.Horizontal, -stick.z, 0.1f);
        }
        else
        {
            motionController.SetAttribute(MotionController.MecanimAttribute.forwardAmount, moveSpeed, 0.03f);
        }

        controller.SimpleMove(direction.normalized * moveSpeed);
        UpdateFall();

        if (moveSpeed == 0f && previousSpeed >= runSpeed * 0.5f && !aimPose)
        {
            int stopAmount = (int)previousSpeed;
            motionController.StopMovement(stopAmount);
            Raise(locoEvents.stopEvent, stopAmount);
        }
    }

    private void UpdateFall()
    {
        if (controller.isGrounded)
        {
            airTime = 0f;
            if (falling)
            {
                falling = false;
                motionController.crossFade(mecHash.getAirState(MecanimHashHandler.AirState.land), 0.1f, 0);
                Raise(locoEvents.fallEvent, 0);
            }
        }
        else
        {
            airTime += Time.deltaTime;
            // A short drop (a step down) is not a fall.
            if (!falling && airTime > 0.3f)
            {
                falling = true;
                motionController.crossFade(mecHash.getAirState(MecanimHashHandler.AirState.fall), 0.2f, 0);
                Raise(locoEvents.fallEvent, 1);
            }
        }
    }

    private void SetAim(bool aim)
    {
        isAiming = aim;
        fireAiming = false;
        ApplyAimPose(aim);
        Manager<GameMenu>.GetInstance().crossHair.ShowCrosshair(aim);
        SetCameraOffset(aim ? aimCameraOffset : cameraOffset);
        Raise(locoEvents.aimEvent, aim ? 1 : 0);
    }

    private void StartFireAim()
    {
        fireAimEnd = Time.time + fireAimTime;
        if (fireAiming)
            return;
        fireAiming = true;
        ApplyAimPose(true);
        Raise(locoEvents.fireAimEvent, 1);
    }

    private void EndFireAim()
    {
        fireAiming = false;
        ApplyAimPose(false);
        Raise(locoEvents.fireAimEvent, 0);
    }

    private void SetState(CharacterState newState)
    {
        state = newState;
        motionController.SetAttribute(MotionController.MecanimAttribute.Crouch, state == CharacterState.Crouch);
        motionController.crossFade(MoveStateHash(), 0.1f, 0);
        Raise(locoEvents.stateChangeEvent, state == CharacterState.Crouch ? 0 : 1);
    }

    private void ApplyAimPose(bool aim)
    {
        motionController.SetAttribute(MotionController.MecanimAttribute.Aiming, aim);
        motionController.crossFade(MoveStateHash(), 0.1f, 0);
        playerInventory.AimWeapon(aim);
    }

    // The base layer state for the stance, as NetworkPlayer picks it for the proxies.
    private int MoveStateHash()
    {
        bool crouch = state == CharacterState.Crouch;
        if (isAiming || fireAiming)
            return mecHash.getAimState(crouch);
        return crouch ? mecHash.getMovementState(MecanimHashHandler.MoveState.cFree) : mecHash.getStandMoveState(moveSpeed);
    }

    private static void Raise(LocomotiveEvents.intEvent e, int value)
    {
        if (e != null)
            e(value);
    }
}
