// Stand-ins for Unity UI's Image, Selectable, Button, Slider, Toggle, LayoutElement and CanvasScaler.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite == value) return;
                m_Sprite = value;
                SetAllDirty();
            }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); }
        }

        /// <summary>Sizes the rect to the sprite's pixel size.</summary>
        public void SetNativeSize()
        {
            if (m_Sprite == null) return;
            Vector2 size = m_Sprite.rect.size;
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = size;
            SetAllDirty();
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] Graphic m_TargetGraphic;

        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button fires here; Unity's Button answers only the left button, and only
            // when it is interactable.
            if (isActiveAndEnabled) m_OnClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_Value;

        public float value
        {
            get { return m_Value; }
            // Clamps to a fixed 0 to 1 and raises no event; Unity's Slider clamps to minValue and
            // maxValue and invokes onValueChanged.
            set { m_Value = Mathf.Clamp01(value); }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [SerializeField] bool m_IsOn;

        public bool isOn { get { return m_IsOn; } set { m_IsOn = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled) isOn = !isOn;
        }
    }

    public class LayoutElement : UIBehaviour
    {
    }

    /// <summary>Works out its canvas's scale factor from the screen and the reference resolution.</summary>
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0 }

        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
        public float referencePixelsPerUnit { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;

        internal void Handle()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null) return;
            // ConstantPhysicalSize takes this branch too; Unity scales that mode by the screen's
            // DPI.
            if (uiScaleMode != ScaleMode.ScaleWithScreenSize) { canvas.scaleFactor = scaleFactor; return; }
            float lw = (float)Math.Log(Screen.width / referenceResolution.x, 2), lh = (float)Math.Log(Screen.height / referenceResolution.y, 2);
            canvas.scaleFactor = (float)Math.Pow(2, Mathf.Lerp(lw, lh, matchWidthOrHeight));
        }
    }
}
