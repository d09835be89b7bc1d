/*
 * Drives MessageSpeaker through a hand-built window and text hierarchy, advancing EngineLoop
 * frames to watch the window scale open or close and the text fill in. Each test builds its
 * speaker with Speaker, which also points the window and text fields at the new objects, and then
 * asserts on Scale and text.text.
 */
using System.Collections.Generic;
using System.Linq;
using CriWare;
using Febucci.TextAnimatorForUnity;
using TMPro;
using UnityEngine;
using Xunit;
using ZalroFen;

public class MessageTests : SceneTest
{
    /// <summary>
    /// Reassigned by every Speaker call, so with two speakers these point at the second one.
    /// </summary>
    GameObject window;
    TMP_Text text;

    MessageSpeaker Speaker(bool withTypewriter = true)
    {
        var go = Add(root, "MessageSpeaker");
        window = Add(go, "Window", typeof(RectTransform));
        var textObject = Add(window, "Text", typeof(TextMeshProUGUI));
        if (withTypewriter)
        {
            textObject.AddComponent<TypewriterComponent>();
            textObject.AddComponent<TypewriterMessageSE>();
        }
        text = textObject.GetComponent<TMP_Text>();
        var speaker = go.AddComponent<MessageSpeaker>();
        // windowRoot is a private serialized field, so the test sets it by name.
        Serializer.Set(speaker, "windowRoot", window);
        return speaker;
    }

    /// <summary>
    /// Y scale of the window: 0 when closed, 1 when fully open, in between while the open or close
    /// animation runs.
    /// </summary>
    float Scale => window.GetComponent<RectTransform>().localScale.y;

    [Fact]
    public void Speak_OpensTheWindowOverFrames_AndTypesTheMessageWithTheVoice()
    {
        StartSound();
        var speaker = Speaker();
        speaker.Init();
        Assert.False(window.activeSelf);
        speaker.Speak("No voice");
        // With no voice set, the message types out but plays no cue.
        Assert.True(EngineLoop.RunUntil(() => text.text == "No voice"));
        Assert.Empty(CriAtomSource.played);

        speaker.SetVoice(TypewriterSeVoiceProfile.VoiceActor.Player);
        speaker.Speak("Hi!");
        // One frame in, the window is mid-animation yet the first letter already shows, so typing
        // starts while the window opens.
        EngineLoop.RunFrame();
        Assert.True(window.activeSelf);
        Assert.InRange(Scale, 0.01f, 0.99f);
        Assert.Equal("H", text.text);

        Assert.True(EngineLoop.RunUntil(() => Scale == 1f));
        Assert.Equal("Hi!", text.text);
        // One voice cue per character typed: Hi! has three.
        Assert.Equal(Enumerable.Repeat("SE/voice_プレイヤー", 3), CriAtomSource.played);
    }

    [Fact]
    public void SpeakInstant_ShowsAtOnce_ClearEmptiesTheTextAfterTheWindowCloses()
    {
        var speaker = Speaker();
        speaker.SpeakInstant("Now");
        Assert.Equal("Now", text.text);

        speaker.Clear();
        EngineLoop.RunFrame();
        // The text stays through the close animation and is emptied only once the window is
        // inactive.
        Assert.Equal("Now", text.text);
        Assert.True(EngineLoop.RunUntil(() => !window.activeSelf));
        Assert.Equal("", text.text);
        Assert.Equal(0f, Scale);
    }

    [Fact]
    public void ASecondSpeakerInPlayMode_DeactivatesItself()
    {
        root.SetActive(true);
        var first = Speaker();
        var second = Speaker();
        first.Init();
        second.Init();

        Assert.Same(first, MessageSpeaker.Instance);
        Assert.False(second.gameObject.activeSelf);
    }

    [Fact]
    public void InEditMode_TheTextShowsAtOnce()
    {
        // Dispose sets isPlaying back to true, so edit mode lasts only for this test.
        Application.isPlaying = false;
        root.SetActive(true);
        var speaker = Speaker();

        speaker.Speak("Preview");

        Assert.Equal("Preview", text.text);
        Assert.Equal(1f, Scale);
    }

    [Fact]
    public void WithoutATypewriterInPlayMode_ItWarnsAndDoesNothing()
    {
        var warnings = new List<string>();
        Application.LogCallback log = (message, _, type) => { if (type == LogType.Warning) warnings.Add(message); };
        // Only warnings are collected, and the handler is removed right after Speak so later logs
        // are not counted.
        Application.logMessageReceived += log;
        var speaker = Speaker(withTypewriter: false);

        speaker.Speak("Hello");
        Application.logMessageReceived -= log;

        Assert.Equal(new[] { "MessageSpeaker: TypewriterComponent が未設定です" }, warnings);
        Assert.Equal("", text.text);
    }
}
