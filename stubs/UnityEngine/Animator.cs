// Stand-in for Unity (UnityEngine): an Animator without animation data. It keeps what it is told (the
// state of each layer, float and bool parameters, layer weights); a state lasts one second, so its
// normalizedTime grows by 1 a second, and a CrossFade is in transition for its duration in seconds.
// Root motion is zero; integer parameters, IK goals and target matching are taken and kept by none.
// GetBoneTransform finds the descendant named like the bone (e.g. "Spine").
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AvatarIKGoal
    {
        LeftFoot,
        RightFoot,
        LeftHand,
        RightHand
    }

    public enum AvatarTarget
    {
        Root,
        Body,
        LeftFoot,
        RightFoot,
        LeftHand,
        RightHand
    }

    public enum HumanBodyBones
    {
        Spine
    }

    public struct MatchTargetWeightMask
    {
        public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight)
        {
            this.positionXYZWeight = positionXYZWeight;
            this.rotationWeight = rotationWeight;
        }

        public Vector3 positionXYZWeight { get; set; }
        public float rotationWeight { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int shortNameHash, float normalizedTime)
        {
            this.shortNameHash = shortNameHash;
            this.normalizedTime = normalizedTime;
        }

        public int shortNameHash { get; private set; }
        public float normalizedTime { get; private set; }
    }

    public class Animator : Behaviour
    {
        class Layer
        {
            public int state;
            public float time;
            public float transition;
            public float weight;
        }

        public bool applyRootMotion;

        readonly Dictionary<int, Layer> layers = new Dictionary<int, Layer>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public Vector3 deltaPosition
        {
            get { return Vector3.zero; }
        }

        // FNV-1a (32 bit) of the name.
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return (int)hash;
            }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
        {
            Enter(stateNameHash, layer, 0f, normalizedTime);
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f)
        {
            CrossFade(StringToHash(stateName), normalizedTransitionDuration, layer, normalizedTimeOffset);
        }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f)
        {
            Enter(stateHashName, layer, normalizedTransitionDuration, normalizedTimeOffset);
        }

        void Enter(int state, int layer, float transition, float time)
        {
            Layer l = GetLayer(layer);
            l.state = state;
            l.time = time;
            l.transition = System.MathF.Max(0f, transition);
        }

        /// <summary>
        /// Any index is accepted and a layer is made on first use, whereas Unity rejects a layer
        /// index beyond the controller's layers.
        /// </summary>
        Layer GetLayer(int index)
        {
            // Layer -1 ("the layer that has the state") is the base layer here.
            if (index < 0)
            {
                index = 0;
            }
            Layer l;
            if (!layers.TryGetValue(index, out l))
            {
                l = new Layer { weight = index == 0 ? 1f : 0f };
                layers[index] = l;
            }
            return l;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Layer l = GetLayer(layerIndex);
            return new AnimatorStateInfo(l.state, l.time);
        }

        public bool IsInTransition(int layerIndex)
        {
            return GetLayer(layerIndex).transition > 0f;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            GetLayer(layerIndex).weight = weight;
        }

        public float GetLayerWeight(int layerIndex)
        {
            return GetLayer(layerIndex).weight;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        // Moves the value toward the target, closing 1 - e^(-deltaTime/dampTime) of the gap.
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            float current = GetFloat(name);
            floats[name] = dampTime <= 0f ? value : current + (value - current) * (1f - System.MathF.Exp(-deltaTime / dampTime));
        }

        /// <summary>
        /// Any parameter name works here and an unset one reads as 0, whereas Unity warns when a
        /// parameter does not exist in the controller.
        /// </summary>
        public float GetFloat(string name)
        {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        // Triggers are kept as bools, so GetBool reads a trigger too.
        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }

        public void SetTrigger(string name)
        {
            // The trigger stays set until ResetTrigger, since no transition here consumes it as
            // one does in Unity.
            bools[name] = true;
        }

        public void ResetTrigger(string name)
        {
            bools[name] = false;
        }

        public void SetInteger(string name, int value)
        {
        }

        public void ApplyBuiltinRootMotion()
        {
            transform.position += deltaPosition;
        }

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition)
        {
        }

        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation)
        {
        }

        public void SetIKPositionWeight(AvatarIKGoal goal, float value)
        {
        }

        public void SetIKRotationWeight(AvatarIKGoal goal, float value)
        {
        }

        // Nothing is moved (there is no animation data).
        public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime = 1f)
        {
        }

        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            return FindBone(transform, humanBoneId.ToString());
        }

        static Transform FindBone(Transform t, string name)
        {
            if (t.gameObject.name == name)
            {
                return t;
            }
            for (int i = 0; i < t.childCount; i++)
            {
                Transform found = FindBone(t.GetChild(i), name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        // Called by the host's frame loop after Update: states and transitions advance, then
        // OnAnimatorMove and OnAnimatorIK(0) go to the enabled MonoBehaviours of this GameObject.
        internal void StepFrame()
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            float dt = Time.deltaTime;
            foreach (Layer l in layers.Values)
            {
                l.time += dt;
                l.transition = System.MathF.Max(0f, l.transition - dt);
            }
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
            {
                if (script.enabled)
                {
                    scripts.Add(script);
                }
            }
            foreach (MonoBehaviour script in scripts)
            {
                EngineHost.Call(script, "OnAnimatorMove");
            }
            foreach (MonoBehaviour script in scripts)
            {
                // OnAnimatorIK goes out every frame, for layer 0 only, whereas Unity calls it only
                // for layers with IK Pass enabled, once per such layer.
                EngineHost.Call(script, "OnAnimatorIK", 0);
            }
        }
    }
}
