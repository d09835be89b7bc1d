/*
 * Exercises the static SoundManager API and two UI helpers after StartSound has brought sound up.
 * CriAtomSource.played lists each started cue as cue sheet and cue name joined by a slash. Playing
 * counts the sources of one cue sheet still in the Playing state. Tests assert both on what
 * started and on what is still running.
 */
using System.Linq;
using CriWare;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using ZalroFen;

public class SoundTests : SceneTest
{
    [Fact]
    public void Bgm_BeforeReadyTheNewestRequestPlaysOnce_TheSameCueDoesNotRestart_StopStops()
    {
        // Both requests arrive before SoundManager is ready; only the newer one, Hypnosis, is
        // played, and only once.
        StartSound(() =>
        {
            SoundManager.PlayBgm(SoundManager.BGM.Stage);
            SoundManager.PlayBgm(SoundManager.BGM.Hypnosis);
        });
        Frames(3);
        Assert.Equal(new[] { "BGM/bgm_催眠" }, CriAtomSource.played);

        // Requesting the cue already playing adds nothing to played.
        SoundManager.PlayBgm(SoundManager.BGM.Hypnosis);
        Frames(3);
        Assert.Single(CriAtomSource.played);

        SoundManager.StopBgm();
        Assert.Equal(0, Playing("BGM"));
    }

    [Fact]
    public void Se_TakesAFreeSourceOfThePool_IsDroppedWhenAllAreBusy_StopStopsOne()
    {
        StartSound();
        // Seventeen requests record sixteen plays: the SE pool has sixteen sources, and the last
        // request finds none free.
        for (int i = 0; i < 17; i++) SoundManager.PlaySE(SoundManager.SE.Water);
        Assert.Equal(16, CriAtomSource.played.Count);

        // Stopping Water stops just one of its sixteen copies, leaving 15, and the freed source
        // takes the Cafe cue.
        SoundManager.StopSE(SoundManager.SE.Water);
        Assert.Equal(15, Playing("SE"));
        SoundManager.PlaySE(SoundManager.SE.Cafe);
        Assert.Equal("SE/env_カフェ", CriAtomSource.played.Last());
    }

    [Fact]
    public void VoiceAndEnv_PlayAndStop_EnvPlaysOneCopyOfACue()
    {
        StartSound();
        // Voice, unlike Env, keeps two copies of the same cue; StopVoice removes one and
        // StopVoiceAll the other.
        SoundManager.PlayVoice(SoundManager.Voice.None);
        SoundManager.PlayVoice(SoundManager.Voice.None);
        SoundManager.StopVoice(SoundManager.Voice.None);
        Assert.Equal(1, Playing("Voice"));
        SoundManager.StopVoiceAll();
        Assert.Equal(0, Playing("Voice"));

        SoundManager.PlayEnv(SoundManager.Env.None);
        SoundManager.PlayEnv(SoundManager.Env.None);
        Assert.Equal(1, Playing("Env"));
        SoundManager.StopEnv(SoundManager.Env.None);
        Assert.Equal(0, Playing("Env"));
        SoundManager.PlayEnv(SoundManager.Env.None);
        SoundManager.StopEnvAll();
        Assert.Equal(0, Playing("Env"));
    }

    [Fact]
    public void GameVariable_AKnownNameIsSet_AnUnknownOneIsIgnored()
    {
        // The variable is registered before StartSound, so it exists once SoundManager is ready.
        CriAtomEx.gameVariables.Add(new CriAtomEx.GameVariableInfo { name = "Tension", id = 3 });
        StartSound();

        SoundManager.ChangeGameVariable("Tension", 0.5f);
        SoundManager.ChangeGameVariable("Unknown", 1f);

        // Only Tension, id 3, got a value; the unknown name wrote nothing.
        Assert.Equal(new[] { (3u, 0.5f) }, CriAtomEx.gameVariableValues.Select(v => (v.Key, v.Value)));
    }

    [Fact]
    public void Volume_InitShowsTheSavedVolume_AChangeSavesAllFourAndApplies()
    {
        // Set before Init, which must show this saved value on the slider and apply it to the BGM
        // category.
        DataManager.SystemData.m_bgmVolume = 0.25f;
        var go = Add(root, "Slider", typeof(Slider), typeof(SoundVolumeSlider));
        var slider = go.GetComponent<Slider>();
        var volume = go.GetComponent<SoundVolumeSlider>();
        Serializer.Set(volume, "m_soundVolumeSlider", slider);
        root.SetActive(true);

        volume.Init();
        Assert.Equal(0.25f, slider.value);
        Assert.Equal(0.25f, CriAtom.categoryVolumes["BGM"]);

        slider.value = 0.6f;
        volume.OnChangedSoundVolume();
        // Reloading from disk proves the change was saved, not just held in memory; one slider
        // writes all four volumes.
        DataManager.LoadSystemData();
        var saved = DataManager.SystemData;
        Assert.Equal(new[] { 0.6f, 0.6f, 0.6f, 0.6f }, new[] { saved.m_bgmVolume, saved.m_seVolume, saved.m_envVolume, saved.m_voiceVolume });
        Assert.Equal((0.6f, 0.6f), (CriAtom.categoryVolumes["BGM"], CriAtom.categoryVolumes["SE"]));
    }

    [Fact]
    public void ButtonSe_SelectOnEnterAndMove_ClickOnClickAndSubmit_OncePerFrame_OnlyWhenReadyAndInteractable()
    {
        var button = Add(root, "Button", typeof(Selectable), typeof(ButtonSe));
        var se = button.GetComponent<ButtonSe>();
        // This enter comes before SoundManager is ready and plays nothing.
        StartSound(() => se.OnPointerEnter(new PointerEventData()));

        se.OnPointerEnter(new PointerEventData());
        EngineLoop.RunFrame();
        se.OnMove(new AxisEventData { selectedObject = root });
        EngineLoop.RunFrame();
        se.OnMove(new AxisEventData { selectedObject = button });
        se.OnPointerClick(new PointerEventData());
        se.OnSubmit(new BaseEventData());
        // Over three frames the expected log holds two selects and one decide: click and submit in
        // the same frame give a single decide, and the submit after interactable is turned off
        // plays none.
        EngineLoop.RunFrame();
        button.GetComponent<Selectable>().interactable = false;
        se.OnSubmit(new BaseEventData());

        Assert.Equal(new[] { "SE/se_ボタン_選択", "SE/se_ボタン_選択", "SE/se_ボタン_決定" }, CriAtomSource.played);
    }

    [Fact]
    public void DropdownSample_ShowsTheSelection_OrAsksForOne()
    {
        var go = Add(root, "DropdownSample", typeof(DropdownSample));
        var text = Add(go, "Text", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        var without = Add(go, "Dropdown", typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
        var with = Add(go, "DropdownWithPlaceholder", typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
        var sample = go.GetComponent<DropdownSample>();
        Serializer.Set(sample, "text", text);
        Serializer.Set(sample, "dropdownWithoutPlaceholder", without);
        Serializer.Set(sample, "dropdownWithPlaceholder", with);

        (without.value, with.value) = (1, 2);
        sample.OnButtonClick();
        Assert.Equal("Selected values:\n1 - 2", text.text);

        // -1 is the dropdown's no-selection value, which the sample reports as an error.
        with.value = -1;
        sample.OnButtonClick();
        Assert.Equal("Error: Please make a selection", text.text);
    }
}
