using Febucci.TextAnimatorForUnity;
using UnityEngine;

namespace ZalroFen
{
    /// <summary>
    /// タイプライターの文字送りSE: beside the typewriter, plays the chosen voice's SE for each
    /// character it shows. Silent with no voice or before SoundManager is ready.
    /// </summary>
    [RequireComponent(typeof(TypewriterComponent))]
    public sealed class TypewriterMessageSE : MonoBehaviour
    {
        private TypewriterComponent typewriter;
        private SoundManager.SE voiceSe = SoundManager.SE.None;

        private void Awake()
        {
            typewriter = GetComponent<TypewriterComponent>();
        }

        private void OnEnable()
        {
            typewriter.onCharacterVisible.AddListener(OnCharacterVisible);
        }

        private void OnDisable()
        {
            typewriter.onCharacterVisible.RemoveListener(OnCharacterVisible);
        }

        public void SetVoice(TypewriterSeVoiceProfile.VoiceActor voice)
        {
            voiceSe = TypewriterSeVoiceProfile.GetSe(voice);
        }

        private void OnCharacterVisible(char character)
        {
            if (voiceSe == SoundManager.SE.None || !SoundManager.IsInitialized) return;

            SoundManager.PlaySE(voiceSe);
        }
    }
}
