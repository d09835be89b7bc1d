/*
 * These tests drive the async extensions for Animator, PlayableDirector and AudioSource, and the
 * random helpers for lists. Waiting is done frame by frame through the stub loop: a few frames are
 * run, then RunUntil runs until the task completes. The shuffle is also checked for even spread
 * over many runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;

public class ExtensionTests : SceneTest
{
    /// <summary>
    /// This checks completion without blocking, so a task still running just gives false.
    /// </summary>
    static bool Done(Cysharp.Threading.Tasks.UniTask task) => task.GetAwaiter().IsCompleted;

    [Fact]
    public void Animator_PlayAsync_CompletesAtTheStatesEnd_AndStopsOnItsToken()
    {
        var animator = Add(root, "Animator", typeof(Animator)).GetComponent<Animator>();
        // At the stub's fixed 1/60 s per frame, 0.1 s needs about 6 frames, so 3 frames must leave
        // the play running.
        animator.stateLengths["Open"] = 0.1f;

        var playing = animator.PlayAsync("Open");
        Frames(3);
        Assert.False(Done(playing));
        // RunUntil gives up after 3000 frames and then returns false, which fails the assertion.
        Assert.True(EngineLoop.RunUntil(() => Done(playing)));
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);

        using var cancel = new CancellationTokenSource();
        var cancelled = animator.PlayAsync("Open", cancellationToken: cancel.Token);
        // Cancelling right after the start must end the task as cancelled, not as complete.
        cancel.Cancel();
        Assert.True(EngineLoop.RunUntil(() => Done(cancelled)));
        Assert.ThrowsAny<OperationCanceledException>(() => cancelled.GetAwaiter().GetResult());
    }

    [Fact]
    public void Animator_PlayAsync_OnNullLogsAnError()
    {
        var errors = new List<string>();
        Application.LogCallback log = (message, _, type) => { if (type == LogType.Error) errors.Add(message); };
        Application.logMessageReceived += log;

        // A null animator completes at once and logs a single error.
        Assert.True(Done(AnimatorExtensions.PlayAsync(null, "Open")));
        Application.logMessageReceived -= log;

        Assert.Equal(new[] { "Animator is null." }, errors);
    }

    [Fact]
    public void AudioSource_PlayWithAClipAndVolume_ClampsTheVolume_ANullClipKeepsTheClip()
    {
        var source = Add(root, "Audio", typeof(AudioSource)).GetComponent<AudioSource>();
        var clip = new AudioClip();

        // A volume of 1.5 is clamped to 1.
        source.Play(clip, 1.5f);
        Assert.Equal((clip, 1f, true), (source.clip, source.volume, source.isPlaying));

        // A null clip keeps the earlier clip, but the new volume of 0.5 still applies.
        source.Play(null, 0.5f);
        Assert.Equal((clip, 0.5f), (source.clip, source.volume));
    }

    [Fact]
    public void PlayableDirector_PlayAsync_CompletesWhenTheDirectorStops()
    {
        var director = Add(root, "Director", typeof(PlayableDirector)).GetComponent<PlayableDirector>();
        director.duration = 0.1;

        var playing = director.PlayAsync();
        Frames(3);
        Assert.False(Done(playing));
        Assert.True(EngineLoop.RunUntil(() => Done(playing)));
        // A director that has stopped playing reports Paused.
        Assert.Equal(PlayState.Paused, director.state);
    }

    [Fact]
    public void List_GetRandomGivesDistinctItems_ShuffleKeepsEveryItem()
    {
        var list = Enumerable.Range(0, 10).ToList();

        // Asking for all 10 of 10 items only passes if the picks never repeat.
        var picked = list.GetRandom(10).ToList();
        Assert.Equal(list, picked.OrderBy(x => x));

        list.Shuffle();
        Assert.Equal(Enumerable.Range(0, 10), list.OrderBy(x => x));

        // Each of the six orders of three items comes up about as often as the others.
        var counts = new Dictionary<string, int>();
        // 60000 shuffles over 6 orders expect 10000 each; each count must fall within 500 of that.
        for (var i = 0; i < 60000; i++)
        {
            var three = new List<int> { 0, 1, 2 };
            three.Shuffle();
            var key = string.Concat(three);
            counts[key] = counts.GetValueOrDefault(key) + 1;
        }
        Assert.Equal(6, counts.Count);
        Assert.All(counts.Values, count => Assert.InRange(count, 9500, 10500));
    }
}
