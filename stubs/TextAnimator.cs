// Stand-in for Text Animator for Unity (Febucci): the typewriter shows the text on its object's TMP_Text one
// character a frame and tells each character shown to its listeners.
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Febucci.TextAnimatorForUnity
{
    public class TypewriterComponent : MonoBehaviour
    {
        public UnityEvent<char> onCharacterVisible = new();
        int version;

        public void ShowText(string text) => Type(text, ++version).Forget();

        async UniTaskVoid Type(string text, int typing)
        {
            var tmp = GetComponent<TMP_Text>();
            tmp.text = "";
            for (int i = 1; i <= text.Length; i++)
            {
                await UniTask.Yield();
                if (typing != version || this == null) return;
                tmp.text = text.Substring(0, i);
                onCharacterVisible.Invoke(text[i - 1]);
            }
        }
    }
}
