/*
 * These tests check the item and achievement masters, read either from the shipped Addressables
 * asset or from a spreadsheet. The spreadsheet is served by a local SheetsApiServer that reads
 * items.json from the test folder. They also check the lookups on ItemMasters, and that only the
 * first MasterManager keeps its component and hands out the masters.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using ZalroFen;
using Category = ItemMasters.ItemMaster.Category;

public class MasterTests : SceneTest
{
    /// <summary>
    /// This is the key the local sheet server accepts; any other key gets an error.
    /// </summary>
    const string ApiKey = "test-api-key";

    ItemMasters LoadSheet(string apiKey, string rows)
    {
        // The rows are wrapped under an ItemMasters key, and the server serves this file for the
        // sheet id items.
        File.WriteAllText(Path.Combine(folder, "items.json"), $"{{ \"ItemMasters\": {rows} }}");
        // The server is disposed only when this method returns, after the load has been awaited.
        using var server = new SheetsApiServer(folder, ApiKey);
        // The loader takes its sheet id and API key from these PlayerPrefs entries.
        PlayerPrefs.SetString("ItemMasters_SheetId", "items");
        PlayerPrefs.SetString("ItemMasters_Api", apiKey);
        return Await(new ItemMastersSheetsLoader().LoadAsync());
    }

    [Fact]
    public void Addressables_LoadsTheShippedAsset_AndAnUnknownAddressFails()
    {
        var masters = Await(new AddressablesMasterLoader<ItemMasters>().LoadAsync());
        Assert.Equal(new[] { 1, 2, 10, 11, 20, 21 }, masters.Datas.Select(i => i.ID));

        // No asset is shipped for AchievementMasters, so its load throws.
        Assert.Throws<FileNotFoundException>(() => Await(new AddressablesMasterLoader<AchievementMasters>().LoadAsync()));
    }

    [Fact]
    public void Lookups_ByCategorySubIdAndId()
    {
        var masters = Await(new AddressablesMasterLoader<ItemMasters>().LoadAsync());
        // ID 2 now appears twice; the lookup below still returns Water, the entry that comes
        // first.
        masters.Datas.Add(new ItemMasters.ItemMaster { ID = 2, m_name = "Duplicate" });

        Assert.Equal(new[] { "Door Closed", "Order Taken" }, masters.GetItemsByCategory(Category.Flag).Select(i => i.m_name));
        Assert.Equal("Station", masters.GetItemBySubID(Category.Map, 2).m_name);
        Assert.Null(masters.GetItemBySubID(Category.Flag, 9));
        Assert.Equal("Water", masters.GetByID<ItemMasters.ItemMaster>(2).m_name);
        Assert.Null(masters.GetByID<ItemMasters.ItemMaster>(99));
        // Asking for a type other than the item type throws and does not give null.
        Assert.Throws<InvalidOperationException>(() => masters.GetByID<string>(1));
    }

    [Fact]
    public void Sheets_RowsAreReadByHeaderName()
    {
        // The columns are out of order and are matched by header name. An empty category gives
        // Default and an empty SubID gives 0. The sprite path keeps only its file name, 2.
        // Coffee's empty path still gives a sprite named 1. Short's row, which ends before these
        // columns, gives an empty explain and no sprite.
        var masters = LoadSheet(ApiKey, """
            [["SubID", "Name", "ID", "Category", "SpritePath"],
             ["2", "Door", "10", "Flag", "Assets/Resources/Sprites/Items/2.png"],
             ["", "Coffee", "1", "", ""],
             ["", "Short", "5"]]
            """);

        var items = masters.Datas;
        Assert.Equal((10, "Door", Category.Flag, 2, "2"), (items[0].ID, items[0].m_name, items[0].m_category, items[0].m_subID, items[0].m_sprite.name));
        Assert.Equal((1, Category.Default, 0, "1"), (items[1].ID, items[1].m_category, items[1].m_subID, items[1].m_sprite.name));
        Assert.Equal((5, "Short", ""), (items[2].ID, items[2].m_name, items[2].m_explain));
        Assert.Null(items[2].m_sprite);
    }

    [Fact]
    public void Sheets_AWrongKeyOrAHeaderOnlySheetFails()
    {
        // A rejected key surfaces the HTTP status line in the error message.
        var error = Assert.ThrowsAny<Exception>(() => LoadSheet("wrong-key", """[["ID"], ["1"]]"""));
        Assert.StartsWith("Sheets API Error: HTTP/1.1 400", error.Message);

        // A data row of empty cells counts as no data.
        error = Assert.ThrowsAny<Exception>(() => LoadSheet(ApiKey, """[["ID", "Name"], ["", ""]]"""));
        Assert.Equal("Sheet contains no data.", error.Message);
    }

    [Fact]
    public void MasterManager_TheFirstInstanceHandsOutTheMasters_ASecondIsRemoved()
    {
        var items = ScriptableObject.CreateInstance<ItemMasters>();
        var achievements = ScriptableObject.CreateInstance<AchievementMasters>();
        var first = Add(root, "Masters", typeof(MasterManager)).GetComponent<MasterManager>();
        Serializer.Set(first, "itemMasters", items);
        Serializer.Set(first, "achievementMasters", achievements);
        var second = Add(root, "Masters2", typeof(MasterManager));
        // Activating root wakes both managers in the order they were added.
        root.SetActive(true);

        Assert.Same(first, MasterManager.Instance);
        Assert.Same(items, MasterManager.Instance.ItemMasters);
        Assert.Same(achievements, MasterManager.Instance.AchievementMasters);
        // The second manager loses its component, but its GameObject stays in place and active.
        Assert.Null(second.GetComponent<MasterManager>());
        Assert.True(second.activeInHierarchy);
    }
}
