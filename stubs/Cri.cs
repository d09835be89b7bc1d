// Stand-in for CRI ADX (CriWare), the sound renderer: it plays no sound, and keeps what was played and set
// (cue sheets loaded, plays, statuses, category volumes, game variables) for the example and tests to read.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CriWare
{
    /// <summary>The library is ready once this component is awake in the scene.</summary>
    public class CriWareInitializer : MonoBehaviour
    {
        static bool initialized;
        void Awake() => initialized = true;
        void OnDestroy() => initialized = false;
        public static bool IsInitialized() => initialized;
    }

    [Serializable]
    public class CriAtomCueSheet
    {
        public string name;
    }

    /// <summary>Loads the cue sheets that the scene gives it while it is awake.</summary>
    public class CriAtom : MonoBehaviour
    {
        public CriAtomCueSheet[] cueSheets = { };
        static readonly List<CriAtomCueSheet> loaded = new();
        public static readonly Dictionary<string, float> categoryVolumes = new();

        void Awake() => loaded.AddRange(cueSheets);
        void OnDestroy() => loaded.RemoveAll(cueSheets.Contains);

        public static CriAtomCueSheet GetCueSheet(string name) => loaded.Find(s => s.name == name);
        public static void SetCategoryVolume(string name, float volume) => categoryVolumes[name] = volume;
    }

    public class CriAtomSource : MonoBehaviour
    {
        public enum Status { Stop, Prep, Playing }

        /// <summary>Every play, as "cue sheet/cue name".</summary>
        public static readonly List<string> played = new();

        public string cueSheet;
        public string cueName;
        public bool playOnStart;
        public bool use3dPositioning;
        public Status status { get; private set; }
        public CriAtomExPlayer player { get; } = new();

        public void Play()
        {
            status = Status.Playing;
            played.Add(cueSheet + "/" + cueName);
        }

        public void Stop() => status = Status.Stop;
    }

    public class CriAtomExPlayer
    {
        public bool faderAttached;
        public int fadeInTimeMs, fadeOutTimeMs;
        public void AttachFader() => faderAttached = true;
        public void SetFadeInTime(int ms) => fadeInTimeMs = ms;
        public void SetFadeOutTime(int ms) => fadeOutTimeMs = ms;
    }

    public static class CriAtomEx
    {
        public struct GameVariableInfo
        {
            public string name;
            public uint id;
        }

        /// <summary>The game variables of the project's ACF, registered by the scene.</summary>
        public static readonly List<GameVariableInfo> gameVariables = new();
        public static readonly Dictionary<uint, float> gameVariableValues = new();

        public static int GetNumGameVariables() => gameVariables.Count;

        public static bool GetGameVariableInfo(ushort index, out GameVariableInfo info)
        {
            info = gameVariables[index];
            return true;
        }

        public static void SetGameVariable(uint id, float value) => gameVariableValues[id] = value;
    }
}
