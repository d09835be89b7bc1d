/*
 * Turns Google Sheet rows into ItemMaster objects, finding each column by its header name. For
 * each row, ID is parsed first, then the sprite is found from SpritePath or else from Resources by
 * ID. Name, texts, category and sub ID are read after that. A missing column or a short row reads
 * as empty, so optional fields keep their defaults while an empty ID throws.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;

public static class ItemMastersParser
{
    public const string ImageFolder = "Assets/_MyGames/Sprites/Items";
    public const string ResourcesItemsRoot = "Sprites/Items";

    public static List<ItemMasters.ItemMaster> Parse(
        string[] header,
        List<string[]> rows)
    {
        List<ItemMasters.ItemMaster> resultList = new List<ItemMasters.ItemMaster>();

        foreach (var cols in rows)
        {
            var item = new ItemMasters.ItemMaster();

            // int.Parse throws FormatException on an empty or non-numeric ID, and that aborts the
            // whole parse.
            item.ID = int.Parse(GetValue(cols, header, "ID"));

            // 画像パス
            string spritePath = GetValue(cols, header, "SpritePath");
            item.m_sprite = TryLoadSprite(spritePath, item.ID);

            item.m_name = GetValue(cols, header, "Name");
            item.m_explain = GetValue(cols, header, "Explain");
            item.m_subText = GetValue(cols, header, "SubText");

            string categoryStr = GetValue(cols, header, "Category");
            // Enum.Parse is case-sensitive here, so "Flag" works, "flag" throws, and an empty cell
            // keeps Default.
            if (!string.IsNullOrEmpty(categoryStr))
            {
                item.m_category = (ItemMasters.ItemMaster.Category)
                    System.Enum.Parse(
                        typeof(ItemMasters.ItemMaster.Category),
                        categoryStr);
            }

            string subIdStr = GetValue(cols, header, "SubID");
            item.m_subID = string.IsNullOrEmpty(subIdStr)
                ? 0
                : int.Parse(subIdStr);

            resultList.Add(item);
        }

        return resultList;
    }

    private static string GetValue(
        string[] cols,
        string[] header,
        string key)
    {
        // Header names must match exactly, e.g. "ID" but not "Id".
        int idx = System.Array.IndexOf(header, key);
        // header が足りない場合は空扱いする
        if (idx < 0 || idx >= cols.Length)
            return string.Empty;

        return cols[idx];
    }

    /// <summary>
    /// スプライトをロードする。SpritePath 指定、ID の順で探す
    /// </summary>
    private static Sprite TryLoadSprite(
        string spritePathCell,
        int id)
    {
        // ① SpritePath 指定がある場合
        if (!string.IsNullOrEmpty(spritePathCell))
        {
            Sprite sp = LoadFromPathFlexible(spritePathCell);
            if (sp != null) return sp;
        }

        // ② Resources 内の ID 名のスプライト
        Sprite idSprite = Resources.Load<Sprite>($"{ResourcesItemsRoot}/{id}");
        // Resources.Load returns null when nothing is found, so a row with neither sprite gets a
        // null m_sprite.
        if (idSprite != null) return idSprite;

        // ③ いずれも見つからなかった
        return null;
    }

    private static Sprite LoadFromPathFlexible(string input)
    {
        if (string.IsNullOrEmpty(input))
            return null;

        // Backslashes become slashes, so Windows-style paths pass the prefix test below.
        input = NormalizeAssetPath(input);

        // "Assets/Resources/..." 形式のパス
        if (input.StartsWith("Assets/Resources/", System.StringComparison.OrdinalIgnoreCase))
        {
            // Example: Assets/Resources/Sprites/Items/3.png loads Sprites/Items/3; the prefix test
            // ignores case.
            Sprite sp = Resources.Load<Sprite>(
                StripExtension(input.Substring("Assets/Resources/".Length)));
            if (sp != null)
                return sp;
        }

        // Resources 相対パスとして扱う
        Sprite sp2 = Resources.Load<Sprite>(StripExtension(input));
        // Any other input, or a failed prefixed load, is tried as a Resources-relative path, e.g.
        // Sprites/Items/3.png as Sprites/Items/3.
        if (sp2 != null)
            return sp2;

        return null;
    }

    private static string NormalizeAssetPath(string p)
    {
        return p.Replace('\\', '/');
    }

    private static string StripExtension(string p)
    {
        // Only the last extension is removed, so a/b.c.png becomes a/b.c.
        if (!string.IsNullOrEmpty(Path.GetExtension(p)))
        {
            int extLength = Path.GetExtension(p).Length;
            return p.Substring(0, p.Length - extLength);
        }

        return p;
    }

    private static string ReplaceExt(string p, string newExt)
    {
        if (newExt != null)
            return StripExtension(p) + newExt;

        return null;
    }
}
