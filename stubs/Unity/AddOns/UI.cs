// Stand-in for Unity UI (UnityEngine.UI): graphics, selectables and layout groups that keep their values and raise their events.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        private Material m_Material;

        public virtual Color color { get; set; } = Color.white;

        /// <summary>This graphic's own material, made on first use.</summary>
        public virtual Material material
        {
            // Unlike Unity, which returns the shared default material when none has been set, this
            // stub makes and keeps a new material for each graphic, so values set on it reach only
            // this graphic.
            get
            {
                if (m_Material == null)
                {
                    m_Material = new Material();
                }
                return m_Material;
            }
            set => m_Material = value;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Math.Clamp(value, 0f, 1f);
        }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>The Image on the same GameObject.</summary>
        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float m_Value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        /// <summary>Raises onValueChanged when it changes.</summary>
        public float value
        {
            get => m_Value;
            // Unlike Unity, which clamps the value to minValue and maxValue (0 to 1 by default)
            // and rounds it when wholeNumbers is set, this stub stores any float as given.
            set
            {
                if (value == m_Value)
                {
                    return;
                }
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool m_IsOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        /// <summary>Raises onValueChanged when it changes.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (value == m_IsOn)
                {
                    return;
                }
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public static class LayoutRebuilder
    {
        /// <summary>No layout is computed here; sizes stay as set.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }

    public abstract class LayoutGroup : MonoBehaviour
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public bool childControlWidth { get; set; }

        public bool childControlHeight { get; set; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
    }
}
