using System;
using System.Collections;
using System.Collections.Generic;
using GarroTix.Core;

/// <summary>
/// Small helpers on framework types. The class is in the global namespace: the game's scripts
/// call it (also as ExtensionMethods.X) without a using for GarroTix.Core.
/// </summary>
public static class ExtensionMethods
{
    /// <summary>
    /// One item of the list, drawn with the given random source.
    /// </summary>
    public static T RandomFromList<T>(this Random random, IList<T> list)
    {
        return list[random.Next(list.Count)];
    }

    /// <summary>
    /// Puts the items in random order in place (Fisher-Yates).
    /// </summary>
    public static void Shuffle<T>(this IList<T> list, Random random)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int k = random.Next(i + 1);
            T item = list[k];
            list[k] = list[i];
            list[i] = item;
        }
    }

    /// <summary>
    /// The value under the key as T; a missing key (or a null value) gives defaultValue.
    /// </summary>
    public static T Read<T>(this Hashtable table, string key, T defaultValue)
    {
        object value = table[key];
        return value == null ? defaultValue : (T)value;
    }

    public static T Read<T>(this Hashtable table, string key)
    {
        return Read(table, key, default(T));
    }

    public static int ParseInt(this string value)
    {
        return DataHelper.ParseInt(value);
    }

    public static float ParseFloat(this string value)
    {
        return DataHelper.ParseFloat(value);
    }

    /// <summary>
    /// The item with the largest key; the first of them when several share it.
    /// </summary>
    public static T MaxObject<T, TKey>(this IEnumerable<T> items, Func<T, TKey> key) where TKey : IComparable
    {
        T best = default(T);
        TKey bestKey = default(TKey);
        bool first = true;
        foreach (T item in items)
        {
            TKey k = key(item);
            if (first || k.CompareTo(bestKey) > 0)
            {
                best = item;
                bestKey = k;
                first = false;
            }
        }
        return best;
    }

    /// <summary>
    /// Shows the clip's pose at the time without playing it.
    /// </summary>
    public static void Sample(this UnityEngine.Animation animation, string clipName, float time)
    {
        UnityEngine.AnimationState state = animation[clipName];
        state.time = time;
        state.enabled = true;
        animation.Sample();
        state.enabled = false;
    }
}
