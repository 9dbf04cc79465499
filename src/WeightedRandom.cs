using UnityEngine;


/// <summary>
/// Helpers that return array indices picked at random, where each index's chance is proportional to
/// its weight.
/// </summary>
public static class WeightedRandom
{
    //////////* WEIGHTED RANDOMIZER FUNCTIONS *//////////
    public static int GetRandomWeightedIndex(params float[] weights)
    {
        float sum = 0;

        // Sum up all the weights
        for (int i = 0; i < weights.Length; ++i)
            sum += weights[i];

        // Each pass draws a fresh number in [0, sum) and removes the rejected weight from sum.
        // Weights {1,3}: index 0 wins with chance 1/4, otherwise index 1. The last index is
        // returned without a draw, and an empty array returns 0.
        int idx = 0;
        int len = weights.Length - 1;
        while (idx < len)
        {
            // Attempt to randomly select a random index
            if (Random.Range(0f, sum) < weights[idx])
                return idx;

            // If couldn't randomly select an index, decrease that sum by the value of the current index.
            sum -= weights[idx++];
        }
        // Select last index if others are not preferred or possible.
        return idx;
    }

    //Get a single weighted random value from the array (or list) and return the index number of that element
    public static int sGetRandomWeightedIndex(params float[] weights)
    {
        //If there were no weights passed, return -1
        if (weights == null || weights.Length == 0) { return -1; }

        float weightSum = 0f;
        int idx = 0;

        //Count up all the weight values you passed in
        for (; idx < weights.Length; idx++)
        {
            // Negative weights are left out of the total. Together with the skip below, an index
            // with a weight of zero or less is never picked.
            if (weights[idx] >= 0f)
            {
                weightSum += weights[idx];
            }
        }

        //Generate a random value between 0 and 1
        float val = Random.value;

        float currSum = 0f;

        //Start at the first weight value, and go through all the weights until you find the one this winning value happens to fall into
        idx = 0;
        for (; idx < weights.Length; idx++)
        {
            if (weights[idx] <= 0f) { continue; }

            //Currsum will show how far along the weights you are, and the point you need to be picked is "val", which is a percentage of weightSum.
            //Divide the current weight by weightSum, and if this "slice" covers the point "val", then this is the value picked.
            currSum += weights[idx] / weightSum;
            // Each slice is weight/weightSum, so the slices add up to 1. Weights {2,0,6} give
            // slice ends at 0.25 and 1.0, so val 0.3 picks index 2.
            if (currSum >= val)
            {
                return idx;
            }
        }

        // Reached when all weights are zero or less, or when float rounding leaves currSum just
        // below val.
        return -2;  // function malfunctions
    }

    /// <summary>
    /// Makes amount independent picks, so the same index can appear more than once.
    /// </summary>
    public static int[] GetRandomWeightedIndex(float[] weights, int amount)
    {
        //If there were no weights passed, return null
        if (weights == null || weights.Length == 0) { return null; }

        int[] index = new int[amount];

        float weightSum = 0f;
        int i = 0;

        //Count up all the weight values you passed in
        for (; i < weights.Length; i++)
        {
            if (weights[i] >= 0f)
            {
                weightSum += weights[i];
            }
        }

        for (int t = 0; t < amount; t++)
        {
            float val = Random.value;
            float currSum = 0f;

            i = 0;
            for (; i < weights.Length; i++)
            {
                if (weights[i] <= 0f) { continue; }
                currSum += weights[i] / weightSum;
                if (currSum >= val)
                {
                    index[t] = i;
                    break;
                }
            }
        }
        return index;
    }
}
