using System;

/// <summary>
/// An Animator state by name; stateHash is filled from stateName at start-up.
/// </summary>
[Serializable]
public class MotionAnimationData
{
    public string stateName;
    public int stateHash;
}

/// <summary>
/// attackTime is the normalized time of the clip at which the swing hits.
/// </summary>
[Serializable]
public class CombatMotionAnimationData : MotionAnimationData
{
    public float attackTime;
}

/// <summary>
/// MecanimHashHandler holds three of these (vault, high vault, climb); nothing reads them yet.
/// </summary>
[Serializable]
public class MecAnim
{
}
