// Stand-in for Unity UI (UnityEngine.UI), its event system (UnityEngine.EventSystems) and TextMesh Pro
// (TMPro): the members the scripts use. The host delivers input by calling the handlers.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public bool IsInteractable() => interactable;
    }

    public class Slider : Selectable
    {
        public float value;
    }

    public class Image : MonoBehaviour { }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public GameObject selectedObject { get; set; }
    }

    public class PointerEventData : BaseEventData { }
    public class AxisEventData : BaseEventData { }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface ISubmitHandler { void OnSubmit(BaseEventData eventData); }
    public interface IMoveHandler { void OnMove(AxisEventData eventData); }
}

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : MonoBehaviour
    {
        public int value;
    }
}
