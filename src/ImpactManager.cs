using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Bullet hit effects, chosen by the physic material of the surface hit.
/// </summary>
public class ImpactManager : Manager<ImpactManager>
{
    [System.Serializable]
    public class MaterialEffect
    {
        public string materialName;
        public BulletHitEffect effect;
    }

    public LayerMask bulletLayerMask;
    public BulletHitEffect defaultEffect;
    public List<MaterialEffect> materialEffects;
    // Seconds an effect stays before it goes back to the pool.
    public float effectLifetime = 2f;

    /// <summary>
    /// Places the effect at the point facing along the normal, parented to the hit transform so
    /// it moves with it. Effects are local, so isMultiplayer changes nothing.
    /// </summary>
    public static void SpawnBulletHitEffect(Vector3 point, Vector3 normal, string materialName, Transform parent, bool isMultiplayer)
    {
        ImpactManager manager = Instance;
        BulletHitEffect prefab = manager.getEffect(materialName);
        if (prefab == null)
        {
            return;
        }

        GameObject effect = PoolManager.Spawn(prefab.gameObject, point, Quaternion.LookRotation(normal));
        effect.transform.SetParent(parent, true);
        manager.StartCoroutine(manager.DespawnLater(effect));
    }

    private BulletHitEffect getEffect(string materialName)
    {
        if (!string.IsNullOrEmpty(materialName) && materialEffects != null)
        {
            // Unity names a collider's own copy of its material "<name> (Instance)".
            string baseName = materialName.Replace(" (Instance)", "");
            for (int i = 0; i < materialEffects.Count; i++)
            {
                if (materialEffects[i].materialName == baseName)
                {
                    return materialEffects[i].effect;
                }
            }
        }
        return defaultEffect;
    }

    private IEnumerator DespawnLater(GameObject effect)
    {
        yield return new WaitForSeconds(effectLifetime);
        PoolManager.Despawn(effect);
    }
}
