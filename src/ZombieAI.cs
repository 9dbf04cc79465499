using UnityEngine;

/// <summary>
/// CombatAbility's melee target: each hit pushes it along the direction of the blow.
/// </summary>
public class ZombieAI : MonoBehaviour
{
    public float pushDistance = 0.5f;
    public int hitCount;
    public int lastHitIndex = -1;

    public void Hit(Vector3 direction, int hitIndex)
    {
        hitCount++;
        lastHitIndex = hitIndex;
        transform.position += direction.normalized * pushDistance;
        Debug.Log(name + " hit");
    }
}
