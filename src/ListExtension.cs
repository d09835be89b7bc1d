/*
 * Random helpers for lists: a lazy draw of distinct elements without replacement, and an in-place
 * Fisher–Yates shuffle.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ListExtension
{
    /// <summary>
    /// リストからランダムにcount個を取得するIEnumerable
    /// </summary>
    public static IEnumerable<T> GetRandom<T>(this IList<T> list, int count)
    {
        // Nothing runs until enumeration, and each draw removes its index, so no element repeats.
        // Asking for more than list.Count items throws ArgumentOutOfRangeException once the pool
        // is empty.
        var random = new System.Random();
        var indices = new List<int>();
        for (int i = 0; i < list.Count; i++)
        {
            indices.Add(i);
        }
        for (int i = 0; i < count; i++)
        {
            int r = random.Next(0, indices.Count);
            int selectedIndex = indices[r];
            indices.RemoveAt(r);
            yield return list[selectedIndex];
        }
    }

    /// <summary>
    /// リストをシャッフルする
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (var i = 0; i < list.Count; ++i)
        {
            var current = list[i];

            var random = Random.Range(i, list.Count);
            list[i] = list[random];
            list[random] = current;
        }
    }
}
