/// <summary>
/// Loads ItemMasters from a Google Sheet. Settings are read from the ItemMasters_ PlayerPrefs keys,
/// the range defaults to ItemMasters!A:Z, and ItemMastersParser turns the rows into items.
/// </summary>
public class ItemMastersSheetsLoader : BaseSheetMasterLoader<
    ItemMasters,
    ItemMasters.ItemMaster>
{
    protected override string PrefKeySheetId => "ItemMasters_SheetId";
    protected override string PrefKeyApiKey => "ItemMasters_Api";
    protected override string PrefKeyRange => "ItemMasters_Range";
    protected override string DefaultRange => "ItemMasters!A:Z";

    protected override System.Collections.Generic.List<
        ItemMasters.ItemMaster
    > ParseRows(
        string[] header,
        System.Collections.Generic.List<string[]> rows
    )
    {
        return ItemMastersParser.Parse(header, rows);
    }
}
