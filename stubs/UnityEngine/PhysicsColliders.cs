// Stand-in for Unity (UnityEngine): colliders, rigidbody, physic material, layer mask and raycast hit.
// Only BoxCollider takes part in the queries of Physics; a CharacterController is left out of them.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public PhysicMaterial()
        {
        }

        public PhysicMaterial(string name)
        {
            this.name = name;
        }
    }

    public class Collider : Component
    {
        static readonly PhysicMaterial defaultMaterial = new PhysicMaterial("Default");

        public bool enabled = true;
        public bool isTrigger;
        [SerializeField] private PhysicMaterial m_Material;

        public PhysicMaterial material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { m_Material = value; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
    }

    // No ground is looked for: the controller always counts as grounded and never falls.
    public class CharacterController : Collider
    {
        public bool isGrounded
        {
            get { return true; }
        }

        public bool SimpleMove(Vector3 speed)
        {
            if (enabled)
            {
                transform.position += new Vector3(speed.x, 0f, speed.z) * Time.deltaTime;
            }
            return true;
        }
    }

    // Moved by its velocity in Physics.StepFrame (after FixedUpdate); no gravity, no collisions.
    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.value = intVal;
            return mask;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }
}
