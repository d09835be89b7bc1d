/*
 * Static store for the current PlayData and SystemData, saved and loaded through ES3 under two
 * fixed keys. Each load replaces the static instance, so references taken earlier go stale.
 * LoadSystemData sets culture and frame rate, clamps stored values, applies the screen resolution
 * and resolves the language for I2's LocalizationManager. LoadPlayData clamps the level, and
 * ResetPlayDataForNewRun swaps in a fresh PlayData and hands it to the OnPlayDataReplaced
 * delegate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using I2.Loc;
using UnityEngine;

public static class DataManager
{
    /// <summary>
    /// セーブファイルの名前
    /// </summary>
    private const string PLAYDATA_NAME = "PlayData";
    private const string SYSTEMDATA_NAME = "SystemData";

    /// <summary>
    /// SystemData.m_resolution indexes this list; with one entry, every index clamps or cycles to 0
    /// (1280x720).
    /// </summary>
    private static readonly List<Vector2Int> SupportedResolutions = new List<Vector2Int>
    {
        new Vector2Int(1280, 720),
    };

    /// <summary>
    /// プレイヤーのデータ
    /// </summary>
    static private PlayData m_playData = new PlayData();
    static public PlayData PlayData { get { return m_playData; } }

    /// <summary>
    /// システムのデータ
    /// </summary>
    static private SystemData m_systemData = new SystemData();
    static public SystemData SystemData { get { return m_systemData; } }

    static private Action<PlayData> m_onPlayDataReplaced = null;
    static public Action<PlayData> OnPlayDataReplaced {
        get
        {
            return m_onPlayDataReplaced;
        }
        set
        {
            m_onPlayDataReplaced = value;
        }
    }

    private static bool IsSystemDataCategory(ItemMasters.ItemMaster.Category category)
    {
        return category != ItemMasters.ItemMaster.Category.Default;
    }

    static public void SavePlayData()
    {
        ES3.Save<PlayData>(PLAYDATA_NAME, m_playData);
    }
    static public void SaveSystemData()
    {
        // The running app version is stamped into the save on every write.
        m_systemData.m_version = Application.version;
        ES3.Save<SystemData>(SYSTEMDATA_NAME, m_systemData);
    }

    static public void LoadPlayData()
	{
        Debug.Log("LoadPlayData");

        if ( ES3.KeyExists(PLAYDATA_NAME) )
        {
            Debug.Log("Loading");
            m_playData = new PlayData(ES3.Load<PlayData>(PLAYDATA_NAME));
            Debug.Log("Loaded");
        }
        else
        {
            m_playData = new PlayData(null);

            Debug.Log("Creating");
            Debug.Log("Created");
        }

        m_playData.level = SystemData.ClampPlayableLevel(m_playData.level);
    }

    static public void LoadSystemData()
    {
        // The culture is forced to en-US for the whole process, so numbers format with a period,
        // e.g. 1.5.
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        Application.targetFrameRate = 30;

        if ( ES3.KeyExists(SYSTEMDATA_NAME) )
        {
            m_systemData = new SystemData(ES3.Load<SystemData>(SYSTEMDATA_NAME));
        }
        else
        {
            // With no save, defaults are built and the language is seeded from
            // Application.systemLanguage, e.g. "Japanese", which is resolved to a code below.
            m_systemData = new SystemData(null);
            m_systemData.m_language = Application.systemLanguage.ToString();
        }

        m_systemData.maxLevel = SystemData.ClampUnlockedLevel(m_systemData.maxLevel);

        ForceMobileDisplayDefaults();
        ApplyCurrentSystemResolution();

        string languageCode = ResolveSupportedLanguageCode(m_systemData.m_language);
        m_systemData.m_language = languageCode;
        LocalizationManager.CurrentLanguageCode = languageCode;
    }

    public static IReadOnlyList<Vector2Int> GetSupportedResolutions()
    {
        return SupportedResolutions;
    }

    public static void ApplyCurrentSystemResolution()
    {
        // The index is clamped and written back, so an index of 5 becomes 0 with one entry; screen
        // mode 0 means fullscreen.
        m_systemData.m_resolution = Mathf.Clamp(m_systemData.m_resolution, 0, SupportedResolutions.Count - 1);
        Vector2Int resolution = SupportedResolutions[m_systemData.m_resolution];
        Debug.Log("Resolution: " + resolution);
        Debug.Log("FullScreen: " + (m_systemData.m_screenMode == 0));
        Screen.SetResolution(resolution.x, resolution.y, m_systemData.m_screenMode == 0);
    }

    public static void CycleWindowResolution(int step = 1)
    {
        if (SupportedResolutions.Count == 0)
        {
            return;
        }

        // ウィンドウ時のみ解像度切り替えできる場合、強制ウィンドウ化してから巡回する
        m_systemData.m_screenMode = 1;
        int count = SupportedResolutions.Count;
        // The double modulo wraps negative steps: with 3 entries, index 0 and step -1 give
        // ((0-1)%3+3)%3 = 2. The new mode and index are then applied and saved.
        int next = ((Mathf.Clamp(m_systemData.m_resolution, 0, count - 1) + step) % count + count) % count;
        m_systemData.m_resolution = next;
        ApplyCurrentSystemResolution();
        SaveSystemData();
    }

    static public void DeletePlayData()
    {
        ES3.DeleteKey(PLAYDATA_NAME);
    }

    static public void ResetPlayDataForNewRun(bool keepLevel = true, bool save = false)
    {
        // The old level is clamped first, and falls back to 1 when no PlayData exists.
        int previousLevel = m_playData != null ? SystemData.ClampPlayableLevel(m_playData.level) : 1;

        m_playData = new PlayData(null);

        if (keepLevel)
        {
            m_playData.level = previousLevel;
        }

        // Subscribers get the new instance here, because any reference they held to the old
        // PlayData is no longer the one DataManager saves.
        m_onPlayDataReplaced?.Invoke(m_playData);

        if (save)
        {
            SavePlayData();
        }
    }

    /// <summary>
    /// Matches in order: the exact code, then a display name in SystemData.Languages mapped by the
    /// same index to LanguageCodes, then the code I2's GoogleLanguages gives for the name. Empty
    /// input or no match returns LanguageCodes[0].
    /// </summary>
    private static string ResolveSupportedLanguageCode(string storedLanguage)
    {
        if (string.IsNullOrEmpty(storedLanguage))
        {
            return SystemData.LanguageCodes[0];
        }

        int index = SystemData.LanguageCodes.FindIndex(x => x == storedLanguage);
        if (index >= 0)
        {
            return SystemData.LanguageCodes[index];
        }

        index = SystemData.Languages.FindIndex(x => x == storedLanguage);
        if (index >= 0)
        {
            return SystemData.LanguageCodes[index];
        }

        string i2Code = GoogleLanguages.GetLanguageCode(storedLanguage, false);
        // I2's script-tagged Chinese codes are turned into the regional forms that the code list
        // is searched for.
        if (i2Code == "zh-Hans")
        {
            i2Code = "zh-CN";
        }
        else if (i2Code == "zh-Hant")
        {
            i2Code = "zh-TW";
        }

        index = SystemData.LanguageCodes.FindIndex(x => x == i2Code);
        if (index >= 0)
        {
            return SystemData.LanguageCodes[index];
        }

        return SystemData.LanguageCodes[0];
    }

    private static void ForceMobileDisplayDefaults()
    {
        // ウィンドウ/解像度は移植不要なので機能自体を落とした
    }
}
