using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reuses despawned instances of a prefab instead of instantiating anew. A despawned instance is
/// deactivated; spawning it again reactivates it, so its OnEnable runs on each spawn.
/// </summary>
public static class PoolManager
{
    private class Pooled
    {
        public GameObject instance;
        public GameObject prefab;
        public bool despawned;
    }

    private static List<Pooled> pool = new List<Pooled>();

    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        // Instances destroyed meanwhile (a scene change, a destroyed parent) are dropped.
        pool.RemoveAll(p => p.instance == null);

        for (int i = 0; i < pool.Count; i++)
        {
            if (pool[i].despawned && pool[i].prefab == prefab)
            {
                GameObject go = pool[i].instance;
                pool[i].despawned = false;
                go.transform.SetParent(null);
                go.transform.position = position;
                go.transform.rotation = rotation;
                go.SetActive(true);
                return go;
            }
        }

        GameObject clone = Object.Instantiate(prefab, position, rotation);
        clone.SetActive(true);
        pool.Add(new Pooled { instance = clone, prefab = prefab });
        return clone;
    }

    /// <summary>
    /// An object the pool did not spawn is destroyed; despawning twice does nothing more.
    /// </summary>
    public static void Despawn(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        for (int i = 0; i < pool.Count; i++)
        {
            if (ReferenceEquals(pool[i].instance, go))
            {
                if (!pool[i].despawned)
                {
                    pool[i].despawned = true;
                    go.SetActive(false);
                }
                return;
            }
        }

        Object.Destroy(go);
    }
}
