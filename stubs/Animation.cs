// Stand-in for Unity's Animator, AudioSource and PlayableDirector: states and time that advance one frame
// at a time. The scene gives the controller's state lengths and the timeline's duration.
using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => state == name;
    }

    public class Animator : Component
    {
        /// <summary>The controller's states and their lengths in seconds.</summary>
        public Dictionary<string, float> stateLengths = new();
        AnimatorStateInfo current;
        int version;

        /// <summary>Takes effect on the next frame; then the state's normalized time advances up to 1.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            Run(stateName, float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime, ++version).Forget();

        async UniTaskVoid Run(string state, float normalizedTime, int playing)
        {
            await UniTask.Yield();
            if (playing != version) return;
            current = new AnimatorStateInfo { state = state, normalizedTime = normalizedTime };
            while (current.normalizedTime < 1)
            {
                await UniTask.Yield();
                if (playing != version || this == null) return;
                current.normalizedTime += Time.deltaTime / stateLengths[state];
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => current;
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public class PlayableDirector : Component
    {
        /// <summary>The timeline's length in seconds.</summary>
        public double duration = 1;
        public double time { get; private set; }
        public PlayState state { get; private set; }

        /// <summary>Plays from the start; once time reaches the duration the director stops.</summary>
        public void Play()
        {
            if (state == PlayState.Playing) return;
            state = PlayState.Playing;
            time = 0;
            Run().Forget();
        }

        async UniTaskVoid Run()
        {
            while (time < duration)
            {
                await UniTask.Yield();
                time += Time.deltaTime;
            }
            time = 0;
            state = PlayState.Paused;
        }
    }
}
