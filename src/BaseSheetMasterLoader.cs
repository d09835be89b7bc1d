/*
 * Base loader that builds a master container from a Google Sheet. It reads the sheet ID, API key
 * and range from PlayerPrefs under keys each subclass names, then fetches the sheet. The subclass
 * turns the rows into items, which go into a new in-memory instance of T.
 */
using UnityEngine;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System;

public abstract class BaseSheetMasterLoader<T, TData>
    : IMasterLoader<T>
    where T : MasterBase, IMasterContainer<TData>
{
    protected abstract string PrefKeySheetId { get; }
    protected abstract string PrefKeyApiKey { get; }
    protected abstract string PrefKeyRange { get; }

    /// マスターごとのパース
    protected abstract List<TData> ParseRows(
        string[] header,
        List<string[]> rows);

    protected virtual string DefaultRange => "Sheet1!A:Z";

    public async UniTask<T> LoadAsync()
    {
        var sheetId = PlayerPrefs.GetString(PrefKeySheetId);
        var apiKey = PlayerPrefs.GetString(PrefKeyApiKey);
        // The range falls back to DefaultRange only when its PlayerPrefs key is absent.
        var range = PlayerPrefs.GetString(PrefKeyRange, DefaultRange);

        var sheet = await GoogleSheetLoader.LoadAsync(
            sheetId,
            apiKey,
            range);

        var datas = ParseRows(sheet.Header, sheet.Rows);

        var container = ScriptableObject.CreateInstance<T>();
        container.Datas.Clear();
        container.Datas.AddRange(datas);

        return container;
    }
}
