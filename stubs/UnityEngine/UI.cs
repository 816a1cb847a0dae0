// Stand-in for the Unity engine (not the engine itself): UI components, event-system types and RectTransformUtility, keeping state only (no drawing).
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    // The last enabled EventSystem is current.
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        void OnEnable()
        {
            current = this;
        }

        void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The argument is dropped here; Unity's BaseEventData keeps the event system and reads its
        /// selection and input module through it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }

        // No cameras render UI here: always null (a screen-space overlay canvas).
        public Camera pressEventCamera
        {
            get { return null; }
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color disabledColor { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        bool m_Interactable = true;
        ColorBlock m_Colors = new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f, 1f),
            disabledColor = new Color(0.7843f, 0.7843f, 0.7843f, 0.502f)
        };

        public bool interactable
        {
            get { return m_Interactable; }
            // Only the flag is stored here; Unity's setter also updates the selectable's visual
            // state transition.
            set { m_Interactable = value; }
        }

        // A copy (ColorBlock is a struct).
        public ColorBlock colors
        {
            get { return m_Colors; }
            set { m_Colors = value; }
        }

        public Animator animator
        {
            get { return GetComponent<Animator>(); }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        List<OptionData> m_Options = new List<OptionData>();
        int m_Value;
        DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get { return m_Options; }
        }

        public DropdownEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        // Clamped to the options; onValueChanged fires synchronously, only when the value changes.
        public int value
        {
            get { return m_Value; }
            set
            {
                int v = value > m_Options.Count - 1 ? m_Options.Count - 1 : value;
                v = v < 0 ? 0 : v;
                if (v == m_Value)
                {
                    return;
                }
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = new Color(1f, 1f, 1f, 1f);
        CanvasRenderer m_CanvasRenderer;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        // The CanvasRenderer on the same object (added when missing).
        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null)
                {
                    m_CanvasRenderer = GetComponent<CanvasRenderer>();
                    if (m_CanvasRenderer == null)
                    {
                        m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
                    }
                }
                return m_CanvasRenderer;
            }
        }

        // Tweens canvasRenderer's alpha from its current value to alpha over duration seconds of game time; color is untouched.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            // ignoreTimeScale is ignored here; in Unity, true makes the fade run on unscaled time.
            canvasRenderer.FadeTo(alpha, duration);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class Text : MaskableGraphic
    {
        string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
    }

    public class RawImage : MaskableGraphic
    {
        Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }
    }
}

namespace UnityEngine
{
    public sealed class RectTransformUtility
    {
        // Screen point to the rect's local space from its world position and lossy scale (UI world units are
        // screen pixels, so cam is not needed). Always true.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 origin = rect.position;
            Vector3 scale = rect.lossyScale;
            localPoint = new Vector2((screenPoint.x - origin.x) / scale.x, (screenPoint.y - origin.y) / scale.y);
            return true;
        }
    }
}
