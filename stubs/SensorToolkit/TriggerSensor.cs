// Stand-in for SensorToolkit (SensorToolkit): a sensor reporting the objects whose colliders overlap
// this object's box collider, asked through the engine stand-in's Physics.OverlapBox.
using System.Collections.Generic;
using UnityEngine;

namespace SensorToolkit
{
    public class TriggerSensor : MonoBehaviour
    {
        public int GetDetectedCount()
        {
            return Detect().Count;
        }

        public List<T> GetDetectedComponent<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (GameObject detected in Detect())
            {
                T component = detected.GetComponent<T>();
                if (component != null)
                {
                    found.Add(component);
                }
            }
            return found;
        }

        List<GameObject> Detect()
        {
            List<GameObject> detected = new List<GameObject>();
            // Only a BoxCollider on this object counts, and the overlap is queried afresh on each
            // call, whereas SensorToolkit's trigger sensor gathers its detections from trigger
            // events.
            BoxCollider box = GetComponent<BoxCollider>();
            if (box == null)
            {
                return detected;
            }
            Vector3 center = transform.TransformPoint(box.center);
            Vector3 scale = Vector3.one;
            for (Transform t = transform; t != null; t = t.parent)
            {
                scale = Vector3.Scale(scale, t.localScale);
            }
            Vector3 halfExtents = new Vector3(Mathf.Abs(box.size.x * scale.x), Mathf.Abs(box.size.y * scale.y), Mathf.Abs(box.size.z * scale.z)) * 0.5f;
            foreach (Collider collider in Physics.OverlapBox(center, halfExtents, transform.rotation))
            {
                GameObject other = collider.gameObject;
                if (!IsSelfOrChild(other.transform) && !detected.Contains(other))
                {
                    detected.Add(other);
                }
            }
            return detected;
        }

        bool IsSelfOrChild(Transform other)
        {
            for (Transform t = other; t != null; t = t.parent)
            {
                if (t == transform)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
