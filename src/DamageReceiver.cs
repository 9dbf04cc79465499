using UnityEngine;

/// <summary>
/// A player's health. The master client keeps it for every player: a hit anywhere is sent to the
/// master (MasterDamage); the master scores a death once, through MatchNetworkManager.RegisterDeath,
/// and tells the owner (Damaged, Die), whose onDeath / OnDamaged then run.
/// </summary>
public class DamageReceiver : Photon.MonoBehaviour
{
    public delegate void voidEvent();
    public delegate void floatEvent(float amount);
    public event voidEvent onDeath;
    public event floatEvent OnDamaged;

    private float maxHealth;
    private float health;
    // Kept by the master only: no more damage until Revive.
    private bool dead;
    private Transform player;

    public bool isDead
    {
        get { return dead; }
    }

    public void Initialize(int _health)
    {
        maxHealth = _health;
        Revive();
    }

    public void MasterInit(Transform _player)
    {
        player = _player;
        Revive();
    }

    public void Revive()
    {
        health = maxHealth;
        dead = false;
    }

    /// <summary>
    /// A hit on this player by a shot of the local player.
    /// </summary>
    public void TakeDamage(float amount)
    {
        if (PhotonNetwork.isMasterClient)
            MasterDamage(PhotonNetwork.player.ID, amount);
        else
            photonView.RPC("MasterDamage", PhotonTargets.MasterClient, PhotonNetwork.player.ID, amount);
    }

    [PunRPC]
    void MasterDamage(int shooterID, float amount)
    {
        // The master may not have built this player yet, and a disabled player (match over) has
        // its model switched off.
        if (dead || player == null || !player.gameObject.activeInHierarchy)
            return;
        health -= amount;
        if (health > 0)
        {
            photonView.RPC("Damaged", photonView.owner, amount);
            return;
        }
        dead = true;
        MatchNetworkManager.GetInstance().RegisterDeath(shooterID, photonView.ownerId);
        photonView.RPC("Die", photonView.owner);
    }

    [PunRPC]
    void Damaged(float amount)
    {
        if (OnDamaged != null)
            OnDamaged(amount);
    }

    [PunRPC]
    void Die()
    {
        if (onDeath != null)
            onDeath();
    }
}
