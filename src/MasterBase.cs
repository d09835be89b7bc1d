/*
 * Base for master ScriptableObjects, with helpers that warn about duplicate IDs and index items by
 * ID. GetByID casts this to IMasterContainer of the item type, reads each item's "ID" property by
 * reflection, builds a dictionary and looks the ID up.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class MasterBase : ScriptableObject
{
    protected void ValidateUniqueIds<TData>(
        IEnumerable<TData> datas,
        System.Func<TData, int> idSelector)
    {
        var duplicates = datas
            .Select(idSelector)
            .GroupBy(i => i)
            .Where(g => g.Count() > 1)
            .Select(g => g.Key);

        if (duplicates.Any())
        {
            Debug.LogWarning(
                $"[{name}] Duplicate IDs: {string.Join(",", duplicates)}");
        }
    }

    protected Dictionary<int, TData> BuildIndex<TData>(
        IEnumerable<TData> datas,
        System.Func<TData, int> idSelector)
    {
        var dict = new Dictionary<int, TData>();

        foreach (var d in datas)
        {
            int id = idSelector(d);
            // The first item with a given ID wins; later duplicates are skipped with a warning.
            if (!dict.ContainsKey(id))
            {
                dict[id] = d;
            }
            else
            {
                Debug.LogWarning($"[{name}] Duplicate ID {id} in index");
            }
        }

        return dict;
    }

    /// <summary>
    /// IDで検索
    /// </summary>
    public TData GetByID<TData>(int id)
        where TData : class
    {
        Debug.Log($"#{typeof(TData)}#GetByID:{id}");
        var container = this as IMasterContainer<TData>;
        if (container == null)
        {
            throw new System.InvalidOperationException(
                $"{name} must implement IMasterContainer<{typeof(TData).Name}>");
        }

        // The index is rebuilt on every call, so each lookup costs a full pass over Datas; an
        // unknown ID returns null.
        var prop = typeof(TData).GetProperty("ID");

        var dict = BuildIndex(
            container.Datas,
            x => (int)prop.GetValue(x)
        );

        return dict.TryGetValue(id, out var value)
            ? value
            : null;
    }
}
