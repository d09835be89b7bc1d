/*
 * Plays UI sound effects for the Selectable on the same object. Unity's event system calls the
 * pointer-enter, move, click and submit handlers. Each handler checks its option flag and that the
 * Selectable is interactable, then passes a cue to Play. Play ignores SE.None, quietly skips when
 * the SoundManager is not initialized, and can limit this component to one sound per frame before
 * it calls SoundManager.PlaySE.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZalroFen
{
    /// <summary>
    /// UIボタン/Selectable共通の効果音（Selectの上に1つだけ付ける）
    /// - 選択SE
    /// - クリックSE
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Selectable))]
    public sealed class ButtonSe : MonoBehaviour,
        IPointerClickHandler,
        IPointerEnterHandler,
        ISubmitHandler,
        IMoveHandler
    {
        [Header("対象")]
        [SerializeField] private Selectable selectable = default;

        [Header("効果音")]
        [SerializeField] private SoundManager.SE selectSe = SoundManager.SE.Button_Select;
        [SerializeField] private SoundManager.SE clickSe = SoundManager.SE.Button_Submit;

        [Header("オプション")]
        [Tooltip("マウスホバーで選択SEを鳴らす")]
        [SerializeField] private bool playOnPointerEnter = true;

        [Tooltip("キー/パッド移動で選択SEを鳴らす")]
        [SerializeField] private bool playOnMove = true;

        [Tooltip("同フレーム内の二重再生防止")]
        [SerializeField] private bool suppressSameFrameDuplicate = true;

        /// <summary>
        /// Frame number of the last sound this component played. -1 means none yet, so a first
        /// request in frame 0 still plays.
        /// </summary>
        private int lastPlayedFrame = -1;

        private void Reset()
        {
            selectable = GetComponent<Selectable>();
        }

        private void Awake()
        {
            if (selectable == null)
            {
                selectable = GetComponent<Selectable>();
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!playOnPointerEnter) return;
            if (!IsInteractable()) return;

            Play(selectSe);
        }

        public void OnMove(AxisEventData eventData)
        {
            if (!playOnMove) return;
            if (!IsInteractable()) return;

            // 同じ要素上での再入力連打を避けたいならここで制御
            if (eventData.selectedObject == gameObject) return;

            Play(selectSe);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!IsInteractable()) return;
            Play(clickSe);
        }

        public void OnSubmit(BaseEventData eventData)
        {
            if (!IsInteractable()) return;
            Play(clickSe);
        }

        private bool IsInteractable()
        {
            // A missing Selectable counts as not interactable, so every handler stays silent.
            return selectable != null && selectable.IsInteractable();
        }

        private void Play(SoundManager.SE se)
        {
            if (se == SoundManager.SE.None) return;
            if (!SoundManager.IsInitialized || SoundManager.Instance == null) return;

            // The frame is recorded before PlaySE runs, even if PlaySE then finds no free source.
            // A second request in the same frame is dropped whatever sound it asks for; for
            // example, a click and a submit arriving together play clickSe only once.
            if (suppressSameFrameDuplicate)
            {
                if (lastPlayedFrame == Time.frameCount) return;
                lastPlayedFrame = Time.frameCount;
            }

            SoundManager.PlaySE(se);
        }
    }
}
