// Stand-in for UnityEngine.UI: graphics hold their values; Button and Toggle react to OnPointerClick (the start's tap).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        [NonSerialized] Material mat;
        public Color color { get; set; } = Color.white;
        // One material per graphic, made on first use.
        public Material material { get { return mat ?? (mat = new Material { name = gameObject != null ? gameObject.name : "" }); } set { mat = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); } }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string value = "";
        public string text { get { return value; } set { this.value = value ?? ""; } }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
        float fill = 1f;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        Image img;
        public bool interactable { get; set; } = true;
        // The target graphic: the Image on the same object (a scene gives every button one).
        public Image image
        {
            get { if (img == null) img = GetComponent<Image>() ?? gameObject.AddComponent<Image>(); return img; }
            set { img = value; }
        }
        protected bool Clickable() { return interactable && enabled && gameObject.activeInHierarchy; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent clicked = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { clicked.owner = this; return clicked; } set { clicked = value; } }
        public void OnPointerClick(PointerEventData eventData) { if (Clickable()) onClick.Invoke(); }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff { get; set; }
        // The other toggles of the group are turned off when one turns on.
        internal void NotifyToggleOn(Toggle on)
        {
            foreach (Toggle t in FindObjectsOfType<Toggle>())
                if (t != on && t.group == this && t.isOn) t.isOn = false;
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        ToggleEvent changed = new ToggleEvent();
        bool on;
        ToggleGroup grp;
        public ToggleEvent onValueChanged { get { return changed; } set { changed = value; } }
        public ToggleGroup group
        {
            get { return grp; }
            set { grp = value; if (on && grp != null) grp.NotifyToggleOn(this); }
        }
        // Calls onValueChanged only when the value changes.
        public bool isOn { get { return on; } set { Set(value); } }
        void Set(bool value)
        {
            if (on == value) return;
            on = value;
            if (on && grp != null) grp.NotifyToggleOn(this);
            changed.Invoke(on);
        }
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!Clickable() || (on && grp != null && !grp.allowSwitchOff)) return;
            isOn = !on;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        SliderEvent changed = new SliderEvent();
        float max = 1f, current;
        public SliderEvent onValueChanged { get { return changed; } set { changed = value; } }
        public float maxValue { get { return max; } set { max = value; this.value = current; } }
        // Clamped to 0..maxValue; onValueChanged only on change.
        public float value
        {
            get { return current; }
            set { float v = Mathf.Clamp(value, 0f, max); if (v == current) return; current = v; changed.Invoke(v); }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        RectTransform box;
        // A scene gives every scroll view its content; here a child "Content" is made when none is set.
        public RectTransform content
        {
            get
            {
                if (box == null) { box = new GameObject("Content", typeof(RectTransform)).transform as RectTransform; box.SetParent(transform, false); }
                return box;
            }
            set { box = value; }
        }
        public bool vertical { get; set; } = true;
        public float verticalNormalizedPosition { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour { }
    public class GridLayoutGroup : LayoutGroup { }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public ScaleMode uiScaleMode { get; set; }
    }

    public class GraphicRaycaster : UIBehaviour { }
}
