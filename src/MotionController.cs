/*
 * Wraps the character's Animator and CharacterController so that other code can drive animation
 * through one component. Initialize must be called first. It caches the components and the
 * PlayerController and sets the flag that the Unity callbacks check, while the public wrappers use
 * the cached animator without any check. Each frame, Update advances the nested LayerMatch, which
 * ramps one layer weight toward a target. OnAnimatorMove turns root motion into movement depending
 * on the player's current ability. OnAnimatorIK pins the left hand to leftHandHolder with a weight
 * that UseHand_IK either sets directly or eases through the MatchIK coroutine.
 */
using System.Collections;
using UnityEngine;

public class MotionController : MonoBehaviour {

    public enum CharacterLayer
    {
        BaseLayer,
        FullBody,
        RightArm,
        LeftArm,
        Arm,
        ArmAdditive,
        RightArmAdditive
    }

    public enum MecanimAttribute
    {
        forwardAmount,
        fwdAmount,
        turnAmount,
        Horizontal,
        Vertical,
        Tired,
        Aiming,
        Crouch,
        WeaponIndex
    }

    /// <summary>
    /// Rate, in weight units per second, at which MatchIK moves ikWeight toward its target.
    /// </summary>
    public float ikSyncSpeed;

    private Animator animator;
    private Vector3 playerVelocity;
    private CharacterController controller;
    private PlayerController playerController;
    private LayerMatch layerMatch;
    public Transform leftHandHolder;
    /// <summary>
    /// Scales the root-motion displacement before it becomes a CharacterController velocity.
    /// </summary>
    public float velocityMultiplier = 0.7f;

    private bool matchLayerWeight;
    private bool enableIK;
    public bool useIk;
    private float dampTime;
    public float ikWeight;
    public float matchIkWeight;
    private int matchLayer;
    bool isInitialized = false;

    void Start()
    {

    }

    void Update()
    {
        if (!isInitialized) return;
        // Must run every frame for a ramp started by SetLayerWeight with a nonzero damp time to
        // make progress.
        layerMatch.Update();
    }

    /// <summary>
    /// Because this callback exists, the Animator leaves root motion to it. With applyRootMotion on
    /// and no current ability, animation does not move the character.
    /// </summary>
    void OnAnimatorMove()
    {
        if (!animator || !isInitialized)
            return;

        if (animator.applyRootMotion)
        {
            if (playerController.currentAbility == null)
                return;

            // The exact type comparison sends a subclass of LocomotiveAbility down the builtin
            // root-motion branch.
            if (playerController.currentAbility.GetType() == typeof(LocomotiveAbility))
            {
                // Dividing the frame's displacement by the frame time gives a velocity: 0.05 units
                // in a 0.02 s frame at the 0.7 multiplier gives 1.75 units per second.
                playerVelocity = animator.deltaPosition * velocityMultiplier / Time.deltaTime;
                playerVelocity.y -= 1;
                controller.SimpleMove(playerVelocity);
            }
            else
            {
                animator.ApplyBuiltinRootMotion();
            }
        }
    }

    /// <summary>
    /// Each call sets both IK weights, but the goal only follows leftHandHolder when one is
    /// assigned.
    /// </summary>
    void OnAnimatorIK(int layerIndex)
    {
        if (!isInitialized) return;

        if (animator)
        {
            animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, ikWeight);
            animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, ikWeight);

            if (leftHandHolder != null)
            {
                animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandHolder.position);
                animator.SetIKRotation(AvatarIKGoal.LeftHand, leftHandHolder.rotation);
            }
        }
    }

    /// <summary>
    /// IK Feature
    /// </summary>
    public void UseHand_IK(bool enable, bool hard = false)
    {
        // The target is 1 to enable or 0 to disable. With hard set, ikWeight snaps to the target
        // at once; otherwise the ramp coroutine is restarted.
        useIk = enable;
        enableIK = enable;
        matchIkWeight = enable ? 1 : 0;
        if (hard)
            ikWeight = matchIkWeight;
        else
        {
            // Stopping first keeps a single MatchIK running. StopCoroutine by name only stops
            // coroutines that were started by that name.
            StopCoroutine("MatchIK");
            StartCoroutine("MatchIK");
        }
    }

    /// <summary>
    /// Steps ikWeight by ikSyncSpeed * deltaTime each frame and snaps it to the target once within
    /// 0.1. From 0 toward 1 at speed 2 with 0.02 s frames, it gains 0.04 per frame and snaps from
    /// 0.92 to 1. The loop ends only if a step lands in the 0.2-wide window around the target, so
    /// each step must be above zero and at most 0.2.
    /// </summary>
    IEnumerator MatchIK()
    {
        while (ikWeight != matchIkWeight)
        {
            ikWeight = ikWeight - matchIkWeight < 0 ? ikWeight + ikSyncSpeed * Time.deltaTime : ikWeight - ikSyncSpeed  * Time.deltaTime;
            ikWeight = RangeMatch(ikWeight, matchIkWeight, 0.1f);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Returns final once curr is within threshold of it, otherwise returns curr unchanged.
    /// </summary>
    float RangeMatch(float curr, float final, float threshold)
    {
        if (Mathf.Abs(final - curr) <= threshold) { curr = final; }
        return curr;
    }

    ///////////////////////////////////////////////////////////

    public void Initialize(PlayerController _playerController)
    {
        this.playerController = _playerController;
        this.animator = GetComponent<Animator>();
        this.controller = GetComponent<CharacterController>();
        this.layerMatch = new LayerMatch(this.animator);
        // Set last, once every cached reference is in place, because the callbacks test only this
        // flag.
        isInitialized = true;
    }

    public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart,
                            MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime)
    {
        animator.MatchTarget(matchPosition, matchRotation, targetBodyPart, weightMask, startNormalizedTime, targetNormalizedTime);
    }

    public bool isInTransition(int layer)
    {
        return animator.IsInTransition(layer);
    }

    /// <summary>
    /// shortNameHash hashes the bare state name, so it equals a PlayerMecanimHash stateHash when
    /// that stateName holds the name without its layer path.
    /// </summary>
    public int getCurrentAnimHash(int index)
    {
        return animator.GetCurrentAnimatorStateInfo(index).shortNameHash;
    }

    public AnimatorStateInfo getBaseStateInfo()
    {
        return animator.GetCurrentAnimatorStateInfo(0);
    }

    public AnimatorStateInfo getBaseStateInfo(int Layer)
    {
        return animator.GetCurrentAnimatorStateInfo(Layer);
    }

    public Transform getBoneTransform(HumanBodyBones bone)
    {
        return animator.GetBoneTransform(bone);
    }

    /// <summary>
    /// Arguments are unboxed by exact type, so passing the int 1 where a float is read throws
    /// InvalidCastException. For damped floats, the second argument is the damp time. Every float
    /// case except forwardAmount needs both arguments.
    /// </summary>
    public void SetAttribute(MecanimAttribute att, params object[] _att)
    {
        switch (att)
        {
            case MecanimAttribute.forwardAmount:
                {
                    // With a single argument, forwardAmount is set immediately, without damping.
                    if (_att.Length > 1)
                        animator.SetFloat("forwardAmount", (float)_att[0], (float)_att[1], Time.deltaTime);
                    else
                        animator.SetFloat("forwardAmount", (float)_att[0]);
                }
                break;
            case MecanimAttribute.fwdAmount:
                {
                    animator.SetFloat("fwdAmount", (float)_att[0], (float)_att[1], Time.deltaTime);
                }
                break;
            case MecanimAttribute.turnAmount:
                {
                    animator.SetFloat("turnAmount", (float)_att[0], (float)_att[1], Time.deltaTime);
                }
                break;
            case MecanimAttribute.Vertical:
                {
                    animator.SetFloat("Vertical", (float)_att[0], (float)_att[1], Time.deltaTime);
                }
                break;
            case MecanimAttribute.Horizontal:
                {
                    animator.SetFloat("Horizontal", (float)_att[0], (float)_att[1], Time.deltaTime);
                }
                break;
            case MecanimAttribute.Tired:
                {
                    animator.SetFloat("Tired", (float)_att[0], (float)_att[1], Time.deltaTime);
                }
                break;
            case MecanimAttribute.Aiming:
                {
                    animator.SetBool("Aiming", (bool)_att[0]);
                }
                break;
            case MecanimAttribute.Crouch:
                {
                    animator.SetBool("Crouch", (bool)_att[0]);
                }
                break;
            case MecanimAttribute.WeaponIndex:
                {
                    animator.SetInteger("WeaponIdex", (int)_att[0]);
                }
                break;
        }

    }

    /// <summary>
    /// Tired and the weapon index keep their values.
    /// </summary>
    public void ResetALL()
    {
        animator.SetFloat("forwardAmount", 0f);
        animator.SetFloat("turnAmount", 0f);
        animator.SetFloat("Vertical", 0f);
        animator.SetFloat("Horizontal", 0f);
        animator.SetFloat("fwdAmount", 0f);
        animator.SetBool("Aiming", false);
        animator.SetBool("Crouch", false);
        animator.ResetTrigger("Stop");
    }

    /// <summary>
    /// The speed is set without damping before the trigger fires. The trigger stays set until a
    /// transition consumes it or ResetStop or ResetALL clears it.
    /// </summary>
    public void StopMovement(float forwardAmount)
    {
        animator.SetFloat("fwdAmount", forwardAmount);
        animator.SetTrigger("Stop");
    }

    public void ResetStop()
    {
        animator.ResetTrigger("Stop");
    }

    public void SetLayerWeight(int layer, float weight, float _dampTime = 0f)
    {
        // A zero damp time sets the weight at once and, through SetLayer, cancels any ramp in
        // progress.
        if (_dampTime == 0f)
        {
            layerMatch.SetLayer(layer, weight);
        }
        else
        {
            // The ramp moves toward weight at _dampTime per second.
            layerMatch.MatchLayer(layer, weight, _dampTime);
        }
    }

    public void crossFade(string stateName, float transitionDuration)
    {
        animator.CrossFade(stateName, transitionDuration, 0);
    }

    public void crossFade(string stateName, float transitionDuration, int layer)
    {
        animator.CrossFade(stateName, transitionDuration, layer);
    }

    /// <summary>
    /// An int third argument picks the layer overload instead: crossFade(h, 0.2f, 1) targets layer
    /// 1, while crossFade(h, 0.2f, 1f) starts at time 1 on layer 0.
    /// </summary>
    public void crossFade(int stateName, float transitionDuration, float normalizedTime)
    {
        animator.CrossFade(stateName, transitionDuration, 0, normalizedTime);
    }

    public void crossFade(int stateName, float transitionDuration, int layer, float normalizedTime)
    {
        animator.CrossFade(stateName, transitionDuration, layer, normalizedTime);
    }

    public void crossFade(int stateName, float transitionDuration, int layer)
    {
        animator.CrossFade(stateName, transitionDuration, layer);
    }

    public bool usingRootMotion()
    {
        return animator.applyRootMotion;
    }

    public void applyRootMotion(bool apply)
    {
        animator.applyRootMotion = apply;
    }

    public void setLeftHandHolder(Transform _holder)
    {
        leftHandHolder = _holder;
    }

    // Helper Class

    public class LayerMatch
    {
        /// <summary>
        /// Only one ramp is tracked. A new MatchLayer call replaces the layer and target, leaving
        /// any earlier layer at whatever weight it had reached.
        /// </summary>
        private bool matchLayerWeight;
        private float dampTime;
        private int matchLayer;
        private float weight;
        private float targetWeight;
        private Animator animator;
        public LayerMatch(Animator anim)
        {
            this.animator = anim;
        }

        public void SetLayer(int layer, float weight)
        {
            this.matchLayerWeight = false;
            animator.SetLayerWeight(layer, weight);
        }

        public void MatchLayer(int layer, float weight, float smoothTime)
        {
            matchLayer = layer;
            targetWeight = weight;
            dampTime = smoothTime;
            matchLayerWeight = true;
        }

        public void Update()
        {
            if (!matchLayerWeight)
                return;

            // The weight is read back from the Animator each frame, so a weight set elsewhere
            // mid-ramp becomes the new starting point.
            weight = animator.GetLayerWeight(matchLayer);
            // dampTime acts as a rate, not a duration. Example: 2 per second moves the weight from
            // 0 to 1 in 0.5 s.
            weight = Mathf.MoveTowards(weight, targetWeight, Time.deltaTime * dampTime);
            // A target outside 0 to 1, such as 1.5, is clamped short of its target, so the ramp
            // never ends.
            weight = Mathf.Clamp(weight, 0f, 1f);
            animator.SetLayerWeight(matchLayer, weight);

            // The ramp finishes only on reaching the target, so a zero or negative rate short of it
            // keeps it running indefinitely.
            if (weight == targetWeight)
                matchLayerWeight = false;
        }
    }

}
