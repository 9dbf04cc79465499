using UnityEngine;

/// <summary>
/// CombatAbility keeps a reference of this type; nothing is called on it.
/// </summary>
public class MeleeProxy : MonoBehaviour
{
}
