/*
 * Picks a key at random from a dictionary, with odds set by each key's integer weight.
 * WeightedRandomizer.From is a shortcut for the constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeightedRandomizer<T>
{
    static System.Random _random = new System.Random();
    private Dictionary<T, int> _weights;
    public WeightedRandomizer(Dictionary<T, int> weights)
    {
        _weights = weights;
    }

    public T TakeOne()
    {
        // Walks the weights from smallest up. With {A:1, B:3}, rnd is 0 to 3: 0 gives A, and 1 to
        // 3 fall past A and land on B.
        List<KeyValuePair<T, int>> orderedSpawnRate = Sort(_weights);

        var sumOfWeights = 0;
        foreach (var spawnRate in _weights)
        {
            sumOfWeights += spawnRate.Value;
        }

        int rnd = _random.Next(0, sumOfWeights);

        // Acts as the fallback when rnd passes every weight, as it does when all weights are 0; an
        // empty dictionary makes this lookup throw.
        var result = orderedSpawnRate[orderedSpawnRate.Count - 1].Key;

        foreach (var spawnRate in orderedSpawnRate)
        {
            if (rnd < spawnRate.Value)
            {
                result = spawnRate.Key;
                break;
            }

            rnd -= spawnRate.Value;
        }

        return result;
    }

    /// <summary>
    /// Copies the pairs and sorts them by ascending weight; the dictionary itself is left as it is.
    /// </summary>
    private List<KeyValuePair<T, int>> Sort(Dictionary<T, int> weights)
    {
        var orderedSpawnRate = new List<KeyValuePair<T, int>>(weights);
        orderedSpawnRate.Sort((firstPair, nextPair) =>
        {
            return firstPair.Value.CompareTo(nextPair.Value);
        });

        return orderedSpawnRate;
    }
}

public static class WeightedRandomizer
{
    public static WeightedRandomizer<R> From<R>(Dictionary<R, int> spawnRate)
    {
        return new WeightedRandomizer<R>(spawnRate);
    }
}
