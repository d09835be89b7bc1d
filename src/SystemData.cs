using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// システムのデータ（設定）
/// </summary>
public class SystemData
{
    /// <summary>
    /// The codes the localization uses and, at the same index, the names shown for them. The first
    /// code is the fallback.
    /// </summary>
    public static readonly List<string> LanguageCodes = new List<string> { "ja", "en", "zh-CN", "zh-TW", "ko" };
    public static readonly List<string> Languages = new List<string> { "日本語", "English", "简体中文", "繁體中文", "한국어" };

    /// <summary>
    /// ゲームのレベル数
    /// </summary>
    private const int LEVEL_COUNT = 10;

    public string m_version;
    public string m_language;
    public int maxLevel = 1;
    public int m_resolution = 0;
    /// <summary>
    /// 0 means full screen, anything else a window.
    /// </summary>
    public int m_screenMode = 0;
    public float m_bgmVolume = 1.0f;
    public float m_seVolume = 1.0f;
    public float m_envVolume = 1.0f;
    public float m_voiceVolume = 1.0f;

    public SystemData(SystemData systemData = null)
    {
        if (systemData == null)
        {
            return;
        }

        m_version = systemData.m_version;
        m_language = systemData.m_language;
        maxLevel = systemData.maxLevel;
        m_resolution = systemData.m_resolution;
        m_screenMode = systemData.m_screenMode;
        m_bgmVolume = systemData.m_bgmVolume;
        m_seVolume = systemData.m_seVolume;
        m_envVolume = systemData.m_envVolume;
        m_voiceVolume = systemData.m_voiceVolume;
    }

    /// <summary>
    /// Unlocked levels run from 1 up to the game's level count.
    /// </summary>
    public static int ClampUnlockedLevel(int level)
    {
        return Mathf.Clamp(level, 1, LEVEL_COUNT);
    }

    /// <summary>
    /// A level can be played from 1 up to the unlocked level.
    /// </summary>
    public static int ClampPlayableLevel(int level)
    {
        return Mathf.Clamp(level, 1, DataManager.SystemData.maxLevel);
    }
}
