using UnityEngine;

/// <summary>
/// On a collider of a character model, tagged "Hitbox": passes the hits of the local player's
/// bullets to the player's DamageReceiver.
/// </summary>
public class Hitbox : MonoBehaviour
{
    private DamageReceiver receiver;
    private NetworkPlayer netPlayer;
    private Collider hitCollider;

    public void Initialize(DamageReceiver _receiver, NetworkPlayer _netPlayer)
    {
        receiver = _receiver;
        netPlayer = _netPlayer;
        hitCollider = GetComponent<Collider>();
    }

    public void SetEnabled(bool enable)
    {
        hitCollider.enabled = enable;
    }

    /// <summary>
    /// True when the damage landed: not on the local player's own model, nor on a dead or
    /// disabled player (the master knows of a death before the others do).
    /// </summary>
    public bool Damage(Vector3 shootPosition, float amount)
    {
        if (receiver == null || netPlayer.photonView.isMine || netPlayer.isDead || netPlayer.isDisabled || receiver.isDead)
            return false;
        receiver.TakeDamage(amount);
        return true;
    }
}
