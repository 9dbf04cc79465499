// Stand-in for Unity (UnityEngine): Physics queries (Raycast, BoxCast, OverlapBox) worked out by plain
// geometry against every enabled BoxCollider on an active GameObject of the scene. A box is taken in
// its transform's world space (rotation and scale through TransformPoint). As in Unity, a cast does
// not report a box that its origin (or start box) is already inside of; triggers are hit.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);

        // A box in world space: its centre and its three half-axis vectors.
        struct Box
        {
            public Vector3 center;
            public Vector3[] axes;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            if (direction.sqrMagnitude == 0f)
            {
                return false;
            }
            direction = direction.normalized;
            bool found = false;
            foreach (BoxCollider box in Boxes(layerMask))
            {
                float distance;
                Vector3 normal;
                if (RayBox(box, origin, direction, out distance, out normal) && distance <= maxDistance && (!found || distance < hitInfo.distance))
                {
                    found = true;
                    hitInfo = new RaycastHit { collider = box, point = origin + direction * distance, normal = normal, distance = distance };
                }
            }
            return found;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            if (direction.sqrMagnitude == 0f)
            {
                return false;
            }
            direction = direction.normalized;
            Box moving = QueryBox(center, halfExtents, orientation);
            bool found = false;
            foreach (BoxCollider box in Boxes(layerMask))
            {
                float distance;
                Vector3 normal;
                if (Sweep(WorldBox(box), moving, direction, out distance, out normal) && distance <= maxDistance && (!found || distance < hitInfo.distance))
                {
                    found = true;
                    // Unity reports the contact point of the cast; this stub takes the point of
                    // the hit box nearest the swept box's centre at the hit distance, which can
                    // differ from the contact point, for example when only box edges touch.
                    Vector3 point = ClosestPoint(box, center + direction * distance);
                    hitInfo = new RaycastHit { collider = box, point = point, normal = normal, distance = distance };
                }
            }
            return found;
        }

        /// <summary>
        /// Unlike Unity, orientation has no default of Quaternion.identity here, and there is no
        /// trigger interaction argument.
        /// </summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = -1)
        {
            Box query = QueryBox(center, halfExtents, orientation);
            List<Collider> found = new List<Collider>();
            foreach (BoxCollider box in Boxes(layerMask))
            {
                float distance;
                Vector3 normal;
                if (Sweep(WorldBox(box), query, Vector3.zero, out distance, out normal))
                {
                    found.Add(box);
                }
            }
            return found.ToArray();
        }

        // The host calls this once a frame after FixedUpdate: each Rigidbody moves by its velocity.
        internal static void StepFrame()
        {
            foreach (GameObject go in EngineHost.SceneObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Rigidbody body in go.GetComponents<Rigidbody>())
                {
                    if (body.velocity.sqrMagnitude > 0f)
                    {
                        // Unity advances a rigidbody in fixed steps by Time.fixedDeltaTime; this
                        // stub moves it once per call by the whole Time.deltaTime, so a velocity
                        // of (2, 0, 0) over a 0.5 second frame moves the transform 1 unit in one
                        // move.
                        body.transform.position += body.velocity * Time.deltaTime;
                    }
                }
            }
        }

        static List<BoxCollider> Boxes(int layerMask)
        {
            List<BoxCollider> boxes = new List<BoxCollider>();
            foreach (GameObject go in EngineHost.SceneObjects())
            {
                if (go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                {
                    foreach (BoxCollider box in go.GetComponents<BoxCollider>())
                    {
                        if (box.enabled)
                        {
                            boxes.Add(box);
                        }
                    }
                }
            }
            return boxes;
        }

        // Slab test in the box's local space; the ray parameter stays the world distance.
        static bool RayBox(BoxCollider box, Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Transform t = box.transform;
            Vector3 o = t.InverseTransformPoint(origin);
            Vector3 d = t.InverseTransformPoint(origin + direction) - o;
            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            int axis = -1;
            float side = 0f;
            for (int i = 0; i < 3; i++)
            {
                float half = System.MathF.Abs(Get(box.size, i)) * 0.5f;
                float c = Get(box.center, i);
                float oi = Get(o, i);
                float di = Get(d, i);
                if (System.MathF.Abs(di) < 1e-9f)
                {
                    if (oi < c - half || oi > c + half)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (c - half - oi) / di;
                float t2 = (c + half - oi) / di;
                float s = -1f;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                    s = 1f;
                }
                if (t1 > enter)
                {
                    enter = t1;
                    axis = i;
                    side = s;
                }
                exit = System.MathF.Min(exit, t2);
            }
            if (axis < 0 || enter < 0f || enter > exit)
            {
                return false;
            }
            distance = enter;
            Vector3 n = Vector3.Cross(WorldVector(t, Unit((axis + 1) % 3)), WorldVector(t, Unit((axis + 2) % 3))).normalized;
            if (Vector3.Dot(n, WorldVector(t, Unit(axis) * side)) < 0f)
            {
                n = -n;
            }
            normal = n;
            return true;
        }

        // Separating-axis test of a box moving along direction against a still one. The 15 candidate
        // axes do not change with translation, so each gives an interval of overlap along the path and
        // the latest entry is the first contact. With a zero direction it is a plain overlap test.
        static bool Sweep(Box still, Box moving, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            Vector3 offset = moving.center - still.center;
            foreach (Vector3 axis in Axes(still, moving))
            {
                float s = Vector3.Dot(offset, axis);
                float v = Vector3.Dot(direction, axis);
                float r = Radius(still, axis) + Radius(moving, axis);
                if (System.MathF.Abs(v) < 1e-9f)
                {
                    if (System.MathF.Abs(s) > r)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-r - s) / v;
                float t2 = (r - s) / v;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > enter)
                {
                    enter = t1;
                    normal = v > 0f ? -axis : axis;
                }
                exit = System.MathF.Min(exit, t2);
            }
            if (enter > exit)
            {
                return false;
            }
            if (direction.sqrMagnitude == 0f)
            {
                return true;
            }
            distance = enter;
            return enter >= 0f;
        }

        static List<Vector3> Axes(Box a, Box b)
        {
            List<Vector3> axes = new List<Vector3>();
            for (int i = 0; i < 3; i++)
            {
                AddAxis(axes, a.axes[(i + 1) % 3], a.axes[(i + 2) % 3]);
                AddAxis(axes, b.axes[(i + 1) % 3], b.axes[(i + 2) % 3]);
                for (int j = 0; j < 3; j++)
                {
                    AddAxis(axes, a.axes[i], b.axes[j]);
                }
            }
            return axes;
        }

        static void AddAxis(List<Vector3> axes, Vector3 u, Vector3 v)
        {
            Vector3 n = Vector3.Cross(u.normalized, v.normalized);
            if (n.sqrMagnitude > 1e-8f)
            {
                axes.Add(n.normalized);
            }
        }

        static float Radius(Box box, Vector3 axis)
        {
            return System.MathF.Abs(Vector3.Dot(box.axes[0], axis)) + System.MathF.Abs(Vector3.Dot(box.axes[1], axis)) + System.MathF.Abs(Vector3.Dot(box.axes[2], axis));
        }

        static Box QueryBox(Vector3 center, Vector3 halfExtents, Quaternion orientation)
        {
            Box box;
            box.center = center;
            box.axes = new Vector3[3];
            for (int i = 0; i < 3; i++)
            {
                box.axes[i] = orientation * (Unit(i) * Get(halfExtents, i));
            }
            return box;
        }

        static Box WorldBox(BoxCollider collider)
        {
            Transform t = collider.transform;
            Box box;
            box.center = t.TransformPoint(collider.center);
            box.axes = new Vector3[3];
            for (int i = 0; i < 3; i++)
            {
                box.axes[i] = WorldVector(t, Unit(i) * (Get(collider.size, i) * 0.5f));
            }
            return box;
        }

        static Vector3 ClosestPoint(BoxCollider box, Vector3 point)
        {
            Transform t = box.transform;
            Vector3 p = t.InverseTransformPoint(point);
            float[] c = new float[3];
            for (int i = 0; i < 3; i++)
            {
                float half = System.MathF.Abs(Get(box.size, i)) * 0.5f;
                c[i] = System.Math.Clamp(Get(p, i), Get(box.center, i) - half, Get(box.center, i) + half);
            }
            return t.TransformPoint(new Vector3(c[0], c[1], c[2]));
        }

        static Vector3 WorldVector(Transform t, Vector3 local)
        {
            return t.TransformPoint(local) - t.TransformPoint(Vector3.zero);
        }

        static Vector3 Unit(int i)
        {
            return i == 0 ? new Vector3(1f, 0f, 0f) : i == 1 ? new Vector3(0f, 1f, 0f) : new Vector3(0f, 0f, 1f);
        }

        static float Get(Vector3 v, int i)
        {
            return i == 0 ? v.x : i == 1 ? v.y : v.z;
        }
    }
}
