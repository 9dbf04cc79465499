/*
 * Collects spawn points at Awake from the direct children of three holder transforms, one for
 * free-for-all and one for each team-deathmatch team. Lookups then return a random point from the
 * matching list. GetInstance returns the last SpawnManager that ran Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using OneShotMP;

public class SpawnManager : MonoBehaviour
{

    private static SpawnManager instance = null;
    [Header("Free for all")]
    public Transform ffa_spawnHolder;

    [Space(5)]
    [Header("Team DeathMatch")]
    public Transform tdm_RedHolder;
    public Transform tdm_BlueHolder;


    

    private List<Transform> ffa_SpawnPoints;
    private List<Transform> tdm_RedSpawnPoints;
    private List<Transform> tdm_BlueSpawnPoints;


    /// <summary>
    /// Only direct children are collected, in hierarchy order. Adding spawn points after Awake has
    /// no effect.
    /// </summary>
    void Awake()
    {
        instance = this;
        ffa_SpawnPoints = new List<Transform>();
        for (int i = 0; i < ffa_spawnHolder.childCount; i++)
        {
            ffa_SpawnPoints.Add(ffa_spawnHolder.GetChild(i));
        }

        tdm_RedSpawnPoints = new List<Transform>();
        for (int i = 0; i < tdm_RedHolder.childCount; i++)
        {
            tdm_RedSpawnPoints.Add(tdm_RedHolder.GetChild(i));
        }

        tdm_BlueSpawnPoints = new List<Transform>();
        for (int i = 0; i < tdm_BlueHolder.childCount; i++)
        {
            tdm_BlueSpawnPoints.Add(tdm_BlueHolder.GetChild(i));
        }
    }

    /// <summary>
    /// The int overload of Random.Range excludes its upper bound, so every index is in range. An
    /// empty list makes the index lookup throw.
    /// </summary>
    public Transform GetRandomSpawnPoint_FFA()
    {
       return ffa_SpawnPoints[Random.Range(0,ffa_SpawnPoints.Count)];
    }

    public Transform GetRandomSpawnPoint_TDM( Team _team)
    {
        switch (_team)
        {
            case Team.Red: return tdm_RedSpawnPoints[Random.Range(0, tdm_RedSpawnPoints.Count)]; break;
            case Team.Blue: return tdm_BlueSpawnPoints[Random.Range(0, tdm_BlueSpawnPoints.Count)]; break;
            // Any team other than Red or Blue gets a free-for-all spawn point.
            default: return ffa_SpawnPoints[Random.Range(0, ffa_SpawnPoints.Count)]; break;
        }
       
    }

    public static SpawnManager GetInstance()
    {
        return instance;
    }
}
