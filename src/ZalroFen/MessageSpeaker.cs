/*
 * Singleton message window that shows text in a TMP_Text, either through the typewriter or
 * instantly. It opens and closes the window by tweening the rect's Y scale with DOTween. Init, or
 * the lazy EnsureReady, claims Instance, binds missing references from children and starts the
 * window hidden at Y scale 0. Speak, SpeakInstant and Clear then drive ShowWindow and HideWindow,
 * which share one windowTween, so a new transition kills the previous one. Because the component
 * also runs in edit mode, the editor path skips tweens and the typewriter and sets scale and text
 * directly for preview.
 */
using DG.Tweening;
using Febucci.TextAnimatorForUnity;
using TMPro;
using UnityEngine;

namespace ZalroFen
{
    [ExecuteAlways]
    public sealed class MessageSpeaker : MonoBehaviour, IInitializable
    {
        public static MessageSpeaker Instance { get; private set; }

        [Header("SE再生（任意）")]
        [SerializeField] private TypewriterMessageSE seWriter;

        [Header("UI参照")]
        [SerializeField] private GameObject windowRoot;
        [SerializeField] private RectTransform windowRect;
        [SerializeField] private TMP_Text text;
        [SerializeField] private TypewriterComponent typewriter;

        [Header("アニメーション")]
        [SerializeField] private float appearDuration = 0.25f;
        [SerializeField] private Ease appearEase = Ease.OutBack;
        [SerializeField] private float disappearDuration = 0.15f;
        [SerializeField] private Ease disappearEase = Ease.InBack;

        [Header("オプション")]
        [SerializeField] private bool dontDestroyOnLoad = true;

        /// <summary>
        /// Set by Init or InitEditorPreview. EnsureReady reads it to run initialization lazily on
        /// first use.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// The one show or hide tween in progress. Every transition kills it first, so two tweens
        /// never scale the rect at the same time.
        /// </summary>
        private Tween windowTween;

        private void OnEnable()
        {
            if (!Application.isPlaying)
            {
                InitEditorPreview();
            }
        }

        private void OnDisable()
        {
            // In edit mode the reference is released on disable so another speaker can take over
            // for preview. In play mode only OnDestroy clears it.
            if (!Application.isPlaying && Instance == this)
            {
                Instance = null;
            }

            windowTween?.Kill();
            windowTween = null;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }

            windowTween?.Kill();
            windowTween = null;
        }

        public void Init()
        {
            if (initialized)
            {
                return;
            }

            // A second speaker in play mode deactivates its own object and leaves initialized
            // false, so the first speaker stays the Instance.
            if (Instance != null && Instance != this && Application.isPlaying)
            {
                gameObject.SetActive(false);
                return;
            }

            Instance = this;

            if (dontDestroyOnLoad && Application.isPlaying)
            {
                DontDestroyOnLoad(gameObject);
            }

            AutoBindReferences();

            if (windowRoot != null)
            {
                windowRoot.SetActive(false);
            }

            if (windowRect != null)
            {
                // Y scale 0 is the collapsed state that ShowWindow tweens up from.
                windowRect.localScale = new Vector3(1f, 0f, 1f);
            }

            initialized = true;
        }

        /// <summary>
        /// Edit-mode setup: binds references but neither hides the window nor replaces an existing
        /// Instance.
        /// </summary>
        private void InitEditorPreview()
        {
            AutoBindReferences();
            initialized = true;

            if (Instance == null)
            {
                Instance = this;
            }
        }

        /// <summary>
        /// Only fills fields left empty. The typewriter and SE writer are looked up on the same
        /// object as the text that was found, and windowRect on windowRoot.
        /// </summary>
        private void AutoBindReferences()
        {
            if (text == null)
            {
                text = GetComponentInChildren<TMP_Text>(true);
            }

            if (typewriter == null && text != null)
            {
                typewriter = text.GetComponent<TypewriterComponent>();
            }

            if (seWriter == null && text != null)
            {
                seWriter = text.GetComponent<TypewriterMessageSE>();
            }

            if (windowRect == null && windowRoot != null)
            {
                windowRect = windowRoot.GetComponent<RectTransform>();
            }
        }

        public void SetVoice(TypewriterSeVoiceProfile.VoiceActor voice)
        {
            if (!EnsureReady())
            {
                return;
            }

            if (seWriter != null)
            {
                seWriter.SetVoice(voice);
            }
        }

        public void Speak(string message)
        {
            if (!EnsureReady())
            {
                return;
            }

            ShowWindow();

            if (Application.isPlaying)
            {
                // Play mode reveals the text through the typewriter. Edit mode has no running
                // typewriter, so the text is set at once.
                typewriter.ShowText(message);
            }
            else
            {
                text.text = message;
            }
        }

        public void SpeakInstant(string message)
        {
            if (!EnsureReady())
            {
                return;
            }

            ShowWindow();
            // Skips the typewriter even in play mode.
            text.text = message;
        }

        public void Clear()
        {
            if (!EnsureReady())
            {
                return;
            }

            // The text is emptied only after the hide tween finishes, so it stays visible while
            // the window shrinks.
            HideWindow(() =>
            {
                if (text != null)
                {
                    text.text = string.Empty;
                }
            });
        }

        private void ShowWindow()
        {
            if (windowRoot == null || windowRect == null)
            {
                return;
            }

            if (!Application.isPlaying)
            {
                windowRoot.SetActive(true);
                windowRect.localScale = Vector3.one;
                return;
            }

            // Killing first stops a pending hide. DOTween's Kill does not fire OnComplete by
            // default, so the window is not deactivated under the new show.
            windowTween?.Kill();
            windowRoot.SetActive(true);
            windowRect.localScale = new Vector3(1f, 0f, 1f);

            // SetUpdate(true) makes the tween ignore Time.timeScale, so the window still opens
            // while the game is paused.
            windowTween = windowRect
                .DOScaleY(1f, appearDuration)
                .SetEase(appearEase)
                .SetUpdate(true);
        }

        private void HideWindow(System.Action onComplete)
        {
            if (windowRoot == null || windowRect == null)
            {
                // Without window references the callback runs at once, so Clear still empties the
                // text.
                onComplete?.Invoke();
                return;
            }

            if (!Application.isPlaying)
            {
                windowRect.localScale = new Vector3(1f, 0f, 1f);
                windowRoot.SetActive(false);
                onComplete?.Invoke();
                return;
            }

            windowTween?.Kill();
            windowTween = windowRect
                .DOScaleY(0f, disappearDuration)
                .SetEase(disappearEase)
                .SetUpdate(true)
                .OnComplete(() =>
                {
                    windowRoot.SetActive(false);
                    onComplete?.Invoke();
                });
        }

        /// <summary>
        /// Initializes on first use. Returns false with a warning when there is no text, or in play
        /// mode no typewriter, so callers skip their work.
        /// </summary>
        private bool EnsureReady()
        {
            if (!initialized)
            {
                if (Application.isPlaying)
                {
                    Init();
                }
                else
                {
                    InitEditorPreview();
                }
            }

            if (text == null)
            {
                AutoBindReferences();
            }

            if (text == null)
            {
                Debug.LogWarning("MessageSpeaker: TMP_Text が見つかりません", this);
                return false;
            }

            if (Application.isPlaying && typewriter == null)
            {
                Debug.LogWarning("MessageSpeaker: TypewriterComponent が未設定です", this);
                return false;
            }

            return true;
        }
    }
}
