using UnityEngine;
using ControlFreak2;

/// <summary>
/// Third-person camera. Child 0 is the pivot, its child 0 the camera. The rig follows its target,
/// turns (yaw on the rig, pitch on the pivot) from the look axes, and keeps the camera at the
/// offset from the pivot.
/// </summary>
public class CameraRig : MonoBehaviour
{
    public enum UpdateFrame
    {
        Update,
        FixedUpdate,
        LateUpdate
    }

    public UpdateFrame updateFrame = UpdateFrame.LateUpdate;
    public Vector3 cameraOffset = new Vector3(0.5f, 0f, -3f);
    public float sensitivity = 1f;
    public int effect;
    // Degrees turned per unit of look axis at sensitivity 1.
    public float turnSpeed = 2f;
    public float minPitch = -60f;
    public float maxPitch = 70f;
    public float kickReturn = 10f;
    public float shakeDamping = 10f;
    public float farAimDistance = 100f;

    private static CameraRig instance;
    private Transform target;
    private Transform pivot;
    private Transform cam;
    private Transform farAimTarget;
    private bool isActive;
    private float yaw;
    private float pitch;
    private float kick;
    private Vector3 shakeForce;

    public static CameraRig GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
        pivot = transform.GetChild(0);
        cam = pivot.GetChild(0);
        yaw = transform.eulerAngles.y;
    }

    void Start()
    {
        // The settings are there once a user or a guest has loaded.
        UserManager user = Manager<UserManager>.GetInstance();
        if (user != null && (AuthManager.loggedIn || AuthManager.isGuest))
        {
            sensitivity = user.getCameraSensitivity();
            effect = user.getCameraEffect();
        }
    }

    void Update()
    {
        if (updateFrame == UpdateFrame.Update)
        {
            UpdateRig(Time.deltaTime);
        }
    }

    void FixedUpdate()
    {
        if (updateFrame == UpdateFrame.FixedUpdate)
        {
            UpdateRig(Time.fixedDeltaTime);
        }
    }

    void LateUpdate()
    {
        if (updateFrame == UpdateFrame.LateUpdate)
        {
            UpdateRig(Time.deltaTime);
        }
    }

    private void UpdateRig(float dt)
    {
        if (!isActive || target == null)
        {
            return;
        }

        yaw += CF2Input.GetAxis("Mouse X") * sensitivity * turnSpeed;
        pitch = Mathf.Clamp(pitch - CF2Input.GetAxis("Mouse Y") * sensitivity * turnSpeed, minPitch, maxPitch);

        transform.position = target.position;
        transform.rotation = Quaternion.Euler(0f, yaw, 0f);
        // A negative x angle looks up, so the kick is taken off the pitch.
        pivot.localRotation = Quaternion.Euler(Mathf.Clamp(pitch - kick, minPitch, maxPitch), 0f, 0f);
        Vector3 r = Random.insideUnitSphere;
        cam.localPosition = cameraOffset + new Vector3(r.x * shakeForce.x, r.y * shakeForce.y, r.z * shakeForce.z);

        kick = Mathf.Lerp(kick, 0f, kickReturn * dt);
        shakeForce = Vector3.Lerp(shakeForce, Vector3.zero, shakeDamping * dt);
    }

    public void SetCameraOffset(Vector3 offset)
    {
        cameraOffset = offset;
    }

    public void SetUpdateFrame(UpdateFrame frame)
    {
        updateFrame = frame;
    }

    /// <summary>
    /// The rig turns to the new target's heading, so a spawned player is seen from behind.
    /// </summary>
    public void SetTargetTransform(Transform _target)
    {
        target = _target;
        if (target != null)
        {
            yaw = target.eulerAngles.y;
            pitch = 0f;
        }
    }

    public void SetActive(bool active)
    {
        isActive = active;
    }

    /// <summary>
    /// A point far ahead of the camera, where a shot that hits nothing is aimed.
    /// </summary>
    public Transform getFarAimTarget()
    {
        if (farAimTarget == null)
        {
            farAimTarget = new GameObject("FarAimTarget").transform;
            farAimTarget.SetParent(cam, false);
            farAimTarget.localPosition = new Vector3(0f, 0f, farAimDistance);
        }
        return farAimTarget;
    }

    /// <summary>
    /// Pitches the view up by the amount (degrees); it eases back over the next frames.
    /// </summary>
    public void Kick(float amount)
    {
        kick += amount;
    }

    /// <summary>
    /// Shakes the camera by up to the force on each axis, dying away over the next frames.
    /// </summary>
    public void Shake(Vector3 force)
    {
        shakeForce = force;
    }

    public void SetSensitivity(float _sensitivity)
    {
        sensitivity = _sensitivity;
    }

    public void SetEffect(int _effect)
    {
        effect = _effect;
    }
}
