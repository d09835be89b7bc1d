using System;
using System.IO;
using System.Linq;
using CriWare;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Xunit;
using ZalroFen;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a scene root (inactive until the test activates it), a save folder of its own and fresh
/// settings and progress; nothing it leaves waiting reaches the next test.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly GameObject root = new("Scene");
    protected readonly string folder = Directory.CreateTempSubdirectory().FullName;

    protected SceneTest()
    {
        root.SetActive(false);
        Application.persistentDataPath = folder;
        DataManager.LoadSystemData();
        DataManager.LoadPlayData();
    }

    protected static GameObject Add(GameObject parent, string name, params Type[] components)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    protected static T Await<T>(UniTask<T> task)
    {
        Assert.True(EngineLoop.RunUntil(() => task.GetAwaiter().IsCompleted));
        return task.GetAwaiter().GetResult();
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++) EngineLoop.RunFrame();
    }

    /// <summary>CRI with the BGM and SE cue sheets and a SoundManager, run until SoundManager is ready.</summary>
    protected void StartSound(Action beforeReady = null)
    {
        var cri = Add(root, "CRI", typeof(CriWareInitializer), typeof(CriAtom));
        cri.GetComponent<CriAtom>().cueSheets = new[] { new CriAtomCueSheet { name = "BGM" }, new CriAtomCueSheet { name = "SE" } };
        Add(root, "SoundManager", typeof(SoundManager));
        root.SetActive(true);
        beforeReady?.Invoke();
        Assert.True(EngineLoop.RunUntil(() => SoundManager.IsInitialized));
    }

    protected int Playing(string cueSheet) =>
        root.GetComponentsInChildren<CriAtomSource>().Count(s => s.cueSheet == cueSheet && s.status == CriAtomSource.Status.Playing);

    public void Dispose()
    {
        UnityEngine.Object.Destroy(root);
        EngineLoop.Reset();
        CriAtomSource.played.Clear();
        CriAtomEx.gameVariables.Clear();
        CriAtomEx.gameVariableValues.Clear();
        Application.isPlaying = true;
        Directory.Delete(folder, true);
    }
}
