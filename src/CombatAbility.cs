/*
 * Runs a melee combo on animator layer 1. Enabling it plays a random left or right attack clip.
 * Each frame, once that clip is playing, the character turns toward the current enemy, hits every
 * ZombieAI in the trigger sensor once per swing, and takes a Fire1 press inside a time window as
 * the next hit. When the clip nears its end it hands control back to the locomotive ability. Stick
 * input, read in FixedUpdate and again before each box cast, sets the direction used to look for
 * enemies.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ControlFreak2;
using Random = UnityEngine.Random;
using SensorToolkit;

public class CombatAbility : Ability
{
    public float rayDistance = 2f;
    public LayerMask enemyMask;
    public Vector3 boxOffset;
    public Vector3 boxScale;
    public TriggerSensor triggerSensor;

    public List<CombatMotionAnimationData> LAttack;
    public List<CombatMotionAnimationData> RAttack;

    public int currAttack;

    public bool hasNextAttack;

    public Vector3 cameraOffset;

    /// <summary>
    /// Chooses the list for the next swing: 0 is LAttack, 1 is RAttack, and -1 (set on enable)
    /// means pick one at random.
    /// </summary>
    private int hitDir;

    private int hitIndex;

    /// <summary>
    /// True while the character is closing in on a newly found enemy; root motion is off then, so
    /// SyncWithTarget can move the position itself.
    /// </summary>
    private bool transitioning;

    private Transform currentEnemy;

    private CombatMotionAnimationData currentMotion;

    /// <summary>
    /// Stored in the character's local space and clamped to length 1 by the setter.
    /// </summary>
    private Vector3 desiredMovementDirection
    {
        get { return m_desiredMovementDirection; }

        set
        {
            m_desiredMovementDirection = value;
            if (m_desiredMovementDirection.magnitude > 1f)
                m_desiredMovementDirection = m_desiredMovementDirection.normalized;
        }
    }
    /// <summary>
    /// World-space direction for the enemy search; with no stick input it falls back to the
    /// character's forward.
    /// </summary>
    private Vector3 desiredVelocity
    {
        get
        {
            return m_desiredMovementDirection == Vector3.zero
            ? myTransform.forward
            : myTransform.rotation * m_desiredMovementDirection;
        }
    }

    private Vector3 m_desiredMovementDirection;

    private MeleeProxy proxyObj;

    private bool attack;

    private RaycastHit enemyHit;

    /// <summary>
    /// initial function called, used to initalize all variables needed for this ablitiy
    /// </summary>
    protected override void Init()
    {
        // create the local animation clip index bank

        for (int i = 0; i < LAttack.Count; ++i)
        {
            // Hashing the state names once lets crossFade and the check against getCurrentAnimHash
            // compare ints.
            LAttack[i].stateHash = Animator.StringToHash(LAttack[i].stateName);
        }

        for (int i = 0; i < RAttack.Count; ++i)
        {
            RAttack[i].stateHash = Animator.StringToHash(RAttack[i].stateName);
        }
    }

    /// <summary>
    /// used to check if the conditions to use ability are met
    /// </summary>
    protected override void AbilityChecker()
    {
    }

    /// <summary>
    /// function that checks if the abilty has any conditions that have to be met
    /// </summary>
    /// <returns>true if conditions are met, false if conditions are not met</returns>
    public override bool AbilityCheck()
    {
        return false;
    }

    /// <summary>
    /// put anything needed to be updated every fixed frame in here
    /// </summary>
    protected override void FixedUpdateAbility()
    {
        // update the input booleans
        UpdateInput();

        Debug.DrawRay(myTransform.position, desiredVelocity.normalized * 4, Color.green);
    }
    /// <summary>
    /// Turns the character toward the enemy on the ground plane. Early in a lunge (normalized time
    /// below 0.6) it also pulls the character toward a point 0.9 units short of the enemy along its
    /// own forward.
    /// </summary>
    void SyncWithTarget(float normalizeTime = 0)
    {
        var toTarget = currentEnemy.position - myTransform.position;
        toTarget.y = 0;
        var toTargetQuat = Quaternion.LookRotation(toTarget);

        myTransform.rotation = Quaternion.Lerp(myTransform.rotation, toTargetQuat, 10 * Time.deltaTime);

        if (transitioning && normalizeTime < 0.6f)
        {
            var newHitPosition = new Vector3(currentEnemy.position.x, myTransform.position.y, currentEnemy.position.z);
            newHitPosition -= myTransform.forward * 0.9f;
            myTransform.position = Vector3.Lerp(myTransform.position, newHitPosition, Time.deltaTime * 5);
        }

    }

    float NormalizeTime(int layer)
    {
        return motionController.getBaseStateInfo(layer).normalizedTime;
    }

    bool WithinRange(float val, float min, float max)
    {
        return val > min && val < max;
    }

    /// <summary>
    /// called once per update, ability is updated every update
    /// </summary>
    protected override void UpdateAbility()
    {
        // Nothing happens until layer 1 is playing the clip stored in currAttack and has finished
        // blending into it, so the timings below always refer to that clip.
        int layer = 1;
        if (motionController.getCurrentAnimHash(layer) != currAttack || motionController.isInTransition(layer))
            return;
        if (!motionController.usingRootMotion() && transitioning == false)
            motionController.applyRootMotion(true);
        if (currentEnemy)
        {
            SyncWithTarget(NormalizeTime(layer));
        }
        // The attack flag makes damage land only once per clip; PlayHitAnim clears it for the next
        // swing.
        if (!attack && NormalizeTime(layer) > currentMotion.attackTime)
        {
            Attack();
        }
        // A press between 30% and 60% of the clip queues the next hit and flips the side. Because
        // this window overlaps the next one from 55% to 60%, a press at 0.57 starts the next hit
        // in the same frame.
        if (WithinRange(NormalizeTime(layer) , 0.3f, 0.6f) && !hasNextAttack && CF2Input.GetButtonDown("Fire1"))
        {
            hasNextAttack = true;
            hitDir = hitDir == 0 ? 1 : 0;
        }
        if (hasNextAttack && WithinRange(NormalizeTime(layer), 0.55f, 0.8f))
        {
            DetectEnemy();
            PlayHitAnim();
        }
        // Past 90% with no queued hit, the combo ends.
        if(NormalizeTime(layer) > 0.9f)
        {
            playerController.SetAbility(PlayerController.AbilityType.Locomotive);
        }
    }

    /// <summary>
    /// called once per update, non specialized updates (for the camera) are updated here
    /// </summary>
    protected override void LateUpdateAbility()
    {
    }

    private void Attack()
    {
        if (triggerSensor.GetDetectedCount() > 0)
        {
            // Every ZombieAI the sensor holds at this moment is hit in the character's forward
            // direction.
            List<ZombieAI> hitEnemies = triggerSensor.GetDetectedComponent<ZombieAI>();

            for (int i = 0; i < hitEnemies.Count; ++i)
            {
                hitEnemies[i].Hit(myTransform.forward, 0);
            }
        }
        attack = true;
    }

    private void PlayHitAnim()
    {
        // Root motion is off only while lunging at a newly found enemy.
        motionController.applyRootMotion(!transitioning);

        if (hitDir == -1)
        {
            hitDir = Random.Range(0, 2);
        }

        

        if (hitDir == 0)
        {
            // Random.Range with int bounds excludes the upper bound, so any index in the list can
            // be picked; with an empty list the index is 0 and the lookup throws.
            int hit = Random.Range(0, LAttack.Count);

            motionController.crossFade(LAttack[hit].stateHash, 0.1f, 1, 0f);

            // UpdateAbility waits on this hash before any timing checks run.
            currAttack = LAttack[hit].stateHash;

            hitIndex = hit;

            currentMotion = LAttack[hit];

        }
        else
        {
            int hit = Random.Range(0, RAttack.Count);

            motionController.crossFade(RAttack[hit].stateHash, 0.1f, 1, 0f);

            currAttack = RAttack[hit].stateHash;

            hitIndex = hit;

            currentMotion = RAttack[hit];
        }

        attack = false;

        hasNextAttack = false;
    }

    protected override void AbilityEnabled()
    {
        // The -1 makes the first swing's side random.
        hitDir = -1;

        cameraRig.SetCameraOffset(cameraOffset);

        PlayHitAnim();
    }

    /// <summary>
    /// Clears the target and the lunge, turns root motion off and blends layer 1 back to "Base
    /// State".
    /// </summary>
    protected override void AbilityDisabled()
    {
        currentEnemy = null;
        transitioning = false;

        motionController.applyRootMotion(false);

        motionController.crossFade("Base State", 0.1f, 1);
    }


    // checks if there is an enemy within the allowed radius for the ability to register an enemy being present
    private bool DetectEnemy()
    {
        // The box starts at boxOffset turned by the character's rotation, with half extents
        // boxScale. It is cast along the stick direction for rayDistance units against enemyMask.
        var startPos = myTransform.position + myTransform.rotation * boxOffset;
        var halfExt = boxScale;
        var dir = myTransform.forward;
        var ori = myTransform.rotation;
        UpdateInput();
        transitioning = false;
        if (Physics.BoxCast(startPos, halfExt, desiredVelocity.normalized, out enemyHit, ori, rayDistance, enemyMask))
        {
            // A hit on the same enemy leaves transitioning false, and a miss keeps the old
            // currentEnemy.
            transitioning = currentEnemy != enemyHit.transform;
            currentEnemy = enemyHit.transform;
        }

        return true;
    }

    private void UpdateInput()
    {
        Vector3 input = new Vector3(CF2Input.GetAxis("Horizontal"), CF2Input.GetAxis("Vertical"), 0);

        if (input.magnitude > 1)
            input = input.normalized;

        // Squaring the magnitude softens small deflections: a half-pushed stick (0.5) gives 0.25.
        input = input.normalized * Mathf.Pow(input.magnitude, 2);

        input = cameraTransform.rotation * input;

        // Input lies in the camera's view plane. This turns the camera's backward vector onto the
        // character's up, which lays that plane flat on the ground.
        var toCharacterUp = Quaternion.FromToRotation(Camera.main.transform.forward * -1f, myTransform.up);

        input = toCharacterUp * input;

        // Brings the direction into the character's local space, which desiredVelocity turns back
        // into world space.
        input = Quaternion.Inverse(myTransform.rotation) * input;

        desiredMovementDirection = input;
    }
}
