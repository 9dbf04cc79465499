using UnityEngine;

/// <summary>
/// Sets up the Hitbox objects of the player's model. The owner's own are switched off, so its
/// bullets pass through its own body.
/// </summary>
public class HitboxController : MonoBehaviour
{
    private Hitbox[] hitboxes;

    public void InitializePlayerHitbox(bool isProxy, PlayerController playerController, DamageReceiver damageReceiver, NetworkPlayer netPlayer)
    {
        hitboxes = playerController.myTransform.GetComponentsInChildren<Hitbox>();
        for (int i = 0; i < hitboxes.Length; i++)
        {
            hitboxes[i].Initialize(damageReceiver, netPlayer);
            hitboxes[i].SetEnabled(isProxy);
        }
    }

    public void Disable(bool disable, NetworkPlayer netPlayer)
    {
        for (int i = 0; i < hitboxes.Length; i++)
            hitboxes[i].SetEnabled(!disable);
    }
}
