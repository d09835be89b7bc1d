/*
 * These tests check how DataManager keeps settings and run progress in files under the test
 * folder. Each test changes the values in memory, saves them, and reloads them to see what the
 * load restores, clamps or defaults. They cover the language a load picks from the OS culture or a
 * stored name. They cover the window resolution a load applies, and GameInitializer loading both
 * files before it sets up the components under it.
 */
using System.Globalization;
using System.IO;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalroFen;

public class DataTests : SceneTest
{
    [Fact]
    public void Start_LoadsSettingsThenProgressThenInitializesWhatIsUnderIt()
    {
        DataManager.SystemData.maxLevel = 3;
        DataManager.SystemData.m_bgmVolume = 0.3f;
        DataManager.SaveSystemData();
        DataManager.PlayData.level = 3;
        DataManager.SavePlayData();
        // Back to default settings in memory, so the level survives only if the settings load first.
        Application.persistentDataPath = Path.Combine(folder, "other");
        DataManager.LoadSystemData();
        Application.persistentDataPath = folder;

        root.AddComponent<GameInitializer>();
        // The slider is deactivated, so the stub never wakes its SoundVolumeSlider; a value of 0.3
        // can only come from the initializer reaching inactive children.
        var slider = Add(root, "Slider", typeof(Slider), typeof(SoundVolumeSlider));
        // This wires the private field by name, as a scene would.
        Serializer.Set(slider.GetComponent<SoundVolumeSlider>(), "m_soundVolumeSlider", slider.GetComponent<Slider>());
        slider.SetActive(false);
        root.SetActive(true);
        // One frame runs the pending Start calls.
        EngineLoop.RunFrame();

        Assert.Equal(3, DataManager.PlayData.level);
        Assert.Equal(0.3f, slider.GetComponent<Slider>().value);
    }

    [Fact]
    public void Progress_IsSavedLoadedClampedAndDeleted()
    {
        DataManager.SystemData.maxLevel = 3;
        DataManager.PlayData.level = 2;
        DataManager.SavePlayData();
        // The reset drops the level in memory without writing, so the following load must read 2
        // back from the file.
        DataManager.ResetPlayDataForNewRun(keepLevel: false);
        DataManager.LoadPlayData();
        Assert.Equal(2, DataManager.PlayData.level);

        // A saved level of 2 above a maxLevel of 1 is clamped down to 1 on load.
        DataManager.SystemData.maxLevel = 1;
        DataManager.LoadPlayData();
        Assert.Equal(1, DataManager.PlayData.level);

        DataManager.SystemData.maxLevel = 3;
        // With no file left, the load gives the default level of 1 even though maxLevel allows 3.
        DataManager.DeletePlayData();
        DataManager.LoadPlayData();
        Assert.Equal(1, DataManager.PlayData.level);
    }

    [Fact]
    public void NewRun_ListenersSeeTheKeptLevel_AndOnlyASavedRunIsWritten()
    {
        DataManager.SystemData.maxLevel = 3;
        DataManager.PlayData.level = 3;
        int seen = 0;
        DataManager.OnPlayDataReplaced = playData => seen = playData.level;

        DataManager.ResetPlayDataForNewRun(keepLevel: true, save: true);
        Assert.Equal(3, seen);
        // This reset is not saved, so the file still holds level 3 from the saved reset above.
        DataManager.ResetPlayDataForNewRun(keepLevel: false);
        Assert.Equal(1, seen);
        DataManager.OnPlayDataReplaced = null;

        DataManager.LoadPlayData();
        Assert.Equal(3, DataManager.PlayData.level);
    }

    /// <summary>
    /// French is not supported and falls back to ja. A stored English outranks the OS culture and
    /// becomes en. zh-TW and zh-CN reach the stub through the parent cultures zh-Hant and zh-Hans.
    /// </summary>
    [Theory]
    [InlineData("ja-JP", null, "ja")]
    [InlineData("zh-TW", null, "zh-TW")]
    [InlineData("zh-CN", null, "zh-CN")]
    [InlineData("fr-FR", null, "ja")]
    [InlineData("ja-JP", "English", "en")]
    public void Settings_LanguageResolvesToASupportedCode(string osCulture, string stored, string expected)
    {
        CultureInfo.CurrentUICulture = new CultureInfo(osCulture);
        if (stored != null)
        {
            DataManager.SystemData.m_language = stored;
            DataManager.SaveSystemData();
        }

        DataManager.LoadSystemData();

        Assert.Equal(expected, DataManager.SystemData.m_language);
        Assert.Equal(expected, LocalizationManager.CurrentLanguageCode);
    }

    [Fact]
    public void Settings_SaveStampsTheVersion_AndLoadClampsTheUnlockedLevel()
    {
        DataManager.SystemData.m_version = "0.1";
        DataManager.SystemData.maxLevel = 99;
        DataManager.SaveSystemData();

        DataManager.LoadSystemData();

        Assert.Equal(Application.version, DataManager.SystemData.m_version);
        // A maxLevel of 99 comes back as 10.
        Assert.Equal(10, DataManager.SystemData.maxLevel);
    }

    [Fact]
    public void Resolution_IsAppliedOnLoad_AndACycleGoesWindowedAndIsSaved()
    {
        // Only 1280x720 is listed, so the load has already applied it full screen.
        Assert.Equal(new[] { new Vector2Int(1280, 720) }, DataManager.GetSupportedResolutions());
        Assert.Equal((1280, 720, true), (Screen.width, Screen.height, Screen.fullScreen));

        // With one resolution, stepping back by one wraps to index 0 and leaves full screen.
        DataManager.CycleWindowResolution(-1);
        Assert.False(Screen.fullScreen);

        // Reloading shows the cycle was saved: index 0 and screen mode 1, still windowed.
        DataManager.LoadSystemData();
        Assert.Equal(0, DataManager.SystemData.m_resolution);
        Assert.Equal(1, DataManager.SystemData.m_screenMode);
        Assert.False(Screen.fullScreen);
    }
}
