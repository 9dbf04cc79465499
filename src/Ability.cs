using UnityEngine;

/// <summary>
/// Base lifecycle: nothing runs until Initialize. While the ability is active and not disabled, the
/// update hooks run. While it is inactive, only AbilityChecker runs.
/// </summary>
public class Ability : MonoBehaviour 
{
    // ABILITY STATUS FLAGS //

        // has this ability been initialized
        private bool hasInit;

        // has this ability been activated
        private bool active;
        public bool abilityActive {
            get { return active; }
        }
        /// <summary>
        /// Pauses the active hooks without changing active. An inactive ability still runs
        /// AbilityChecker whatever this flag is.
        /// </summary>
        private bool isDisabled;


    // CHARACTER VARIABLES //

        // basic character info
        protected PlayerController playerController;
        // character animation info
        protected MotionController motionController;
        // character physics info
        protected CharacterController controller;
        // the transform component
        protected Transform myTransform;
        // the camera's transform component
        protected Transform cameraTransform;
        // references to all the camera functions
        protected CameraRig cameraRig;
        // the camera pivot's transform component
        protected Transform camPivot;

        protected PlayerInventory playerInventory;


	/// <summary>
    /// called right after construcutor
    /// sets flags to deactivate all abilities
    /// </summary>
	void Awake () 
    {
        // make sure all abilties will be disabled
        active = false;
	}

    /// <summary>
    /// called at fixed intervals
    /// ability will be updated if active and initialized
    /// </summary>
    void FixedUpdate()
    {
        // if this ability is active and has been initialized
        if ((active == true) && (hasInit == true) && !isDisabled)
        {
            // update this abilitiy
            FixedUpdateAbility();
        }
    }

    /// <summary>
    /// called once a frame
    /// ability will be updated if active and initialized
    /// if inactive, ability checker will still be called
    /// </summary>
    void Update()
    {
        // if this ability is active and has been initialized and is not disabled
        if ((active == true) && (hasInit == true) && !isDisabled)
        {
            // update this ability
            UpdateAbility();
        }
        else if ((active == false) && (hasInit == true))
        {
            // call the ability checker function
            AbilityChecker();
        }
    }

    /// <summary>
    /// called once a frame after Update()
    /// ability will be updated if active and initialized
    /// </summary>
    void LateUpdate()
    {
        // if this ability is active and has been initialized and is not disabled
        if ((active == true) && (hasInit == true) && !isDisabled)
        {
            // update this ability
            LateUpdateAbility();
        }
    }

    /// <summary>
    /// function will check if all requirements are met before ability can be used
    /// </summary>
    /// <returns>returns true if requirements are met, false otherwise</returns>
    public virtual bool AbilityCheck()
    {
        // leave blank
        return false;
    }

    /// <summary>
    /// function to activate and deactivate this Ability
    /// </summary>
    /// <param name="value">value to set this ability to; true = active, false = inactive</param>
    public void SetActive(bool value)
    {
        // if disabling ability
        if (value == false)
        {
            // if ability is being used
            if (abilityActive == true)
                AbilityDisabled();

            // set value
            active = value;
        }
        // if enabling ability
        else
        {
            // set value
            active = value;

            // active is set before this hook, so overrides see abilityActive as true. Enabling an
            // ability that is already active calls the hook again.
            AbilityEnabled();
        }
    }

    /// <summary>
    /// function called on first set up
    /// usually initalizes common variables
    /// </summary>
    public void Initialize(PlayerController _controller, MotionController _motion, PlayerInventory _playerInventory)
    {
        // A second call is logged and ignored, and the references from the first call are kept.
        if(hasInit)
        {
            Debug.LogError("Has already been Initialized");
            return;
        }

        playerController = _controller;
        // _controller must be non-null; it is dereferenced here and below.
        controller = playerController.characterController;
        motionController = _motion;
        myTransform = _controller.myTransform;
        // Depends on the rig's child order: child 0 is the pivot, and its child 0 is the camera.
        cameraTransform = CameraRig.GetInstance().transform.GetChild(0).GetChild(0);
        cameraRig = CameraRig.GetInstance();
        playerInventory = _playerInventory;

        camPivot = CameraRig.GetInstance().transform.GetChild(0);

        // hasInit is set and active is cleared before Init, so overrides see every shared
        // reference filled in and the ability starting inactive.
        hasInit = true;
        active = false;

        Init();
    }

    /// <summary>
    /// function that initalizes ability specific variables
    /// </summary>
    protected virtual void Init()
    {
        // leave blank
    }

    /// <summary>
    /// fixed update for this ability
    /// </summary>
    protected virtual void FixedUpdateAbility()
    {
        // leave blank
    }

    /// <summary>
    /// update for this ability
    /// </summary>
    protected virtual void UpdateAbility()
    {
        // leave blank
    }

    /// <summary>
    /// late update for this ability
    /// </summary>
    protected virtual void LateUpdateAbility()
    {
        // leave blank
    }

    /// <summary>
    /// function to check when an ability can be used
    /// </summary>
    protected virtual void AbilityChecker()
    {
        // leave blank
    }

    public void Disable(bool disable)
    {
        // Only gates the active hooks. It neither calls AbilityDisabled nor changes active.
        isDisabled = disable;
    }

    public virtual void ResetAbility(bool isOwner)
    {
        // leave blank
    }

    /// <summary>
    /// called when this ability is first enabled
    /// </summary>
    protected virtual void AbilityEnabled()
    {
        // leave blank
    }

    /// <summary>
    /// called when this ability is disabled
    /// </summary>
    protected virtual void AbilityDisabled()
    {
        // leave blank
    }

    /// <summary>
    /// function to change the position of the camera for this ability
    /// </summary>
    /// <param name="_offset">offset of the camera to set</param>
    protected void SetCameraOffset(Vector3 _offset)
    {
        // update the camera's offset
        cameraRig.SetCameraOffset(_offset);
    }

    /// <summary>
    /// function to change the camera's update frame for this ability
    /// </summary>
    /// <param name="_frame">update frame for the camera to use</param>
    protected void SetCameraFrame(CameraRig.UpdateFrame _frame)
    {
        // update the camera's update frame
        cameraRig.SetUpdateFrame(_frame);
    }

    /// <summary>
    /// function to update the camera's target transform to move the camera with
    /// </summary>
    /// <param name="_target">target transform to set</param>
    protected void SetCameraTarget(Transform _target)
    {
        // set the camera rig's target transform to the transform specified
        cameraRig.SetTargetTransform(_target);
    }
}
