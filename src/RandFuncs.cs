/// <summary>
/// Random picks on UnityEngine.Random.
/// </summary>
public static class RandFuncs
{
    /// <summary>
    /// A uniform index from 0 to max - 1.
    /// </summary>
    public static int RndRange(int max)
    {
        return UnityEngine.Random.Range(0, max);
    }

    /// <summary>
    /// An index picked with probability proportional to its weight; with no positive weight, a
    /// uniform index.
    /// </summary>
    public static int Sample(float[] weights)
    {
        float total = 0f;
        for (int i = 0; i < weights.Length; i++)
        {
            if (weights[i] > 0f)
            {
                total += weights[i];
            }
        }
        if (total <= 0f)
        {
            return RndRange(weights.Length);
        }

        float value = UnityEngine.Random.Range(0f, total);
        int last = 0;
        for (int i = 0; i < weights.Length; i++)
        {
            if (weights[i] <= 0f)
            {
                continue;
            }
            last = i;
            if (value < weights[i])
            {
                return i;
            }
            value -= weights[i];
        }
        return last;
    }
}
