// Stand-in for the Unity engine (not Unity's code): UnityEngine.UI: graphics (Image), Selectable,
// Button, Toggle + ToggleGroup, Slider and ScrollRect, holding values as Unity does.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = new Color(1f, 1f, 1f, 1f);
        public virtual Color color { get => m_Color; set => m_Color = value; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        internal bool Usable => IsActive() && m_Interactable;
    }

    // Invokes onClick on submit while active, enabled and interactable.
    public class Button : Selectable, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
        public virtual void OnSubmit(BaseEventData eventData) { if (Usable) onClick.Invoke(); }
    }

    // On/off control. In a ToggleGroup turning one on turns the group's others off.
    public class Toggle : Selectable, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get => m_IsOn; set => Set(value, true); }
        internal void SetIsOnWithoutNotify(bool value) => Set(value, false);
        public ToggleGroup group { get => m_Group; set => SetGroup(value, true); }

        void SetGroup(ToggleGroup newGroup, bool setMember)
        {
            m_Group?.Unregister(this);
            if (setMember) m_Group = newGroup;
            if (newGroup != null && IsActive())
            {
                newGroup.Register(this);
                if (m_IsOn) newGroup.NotifyToggleOn(this, true);
            }
        }

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            // Unity's Toggle also skips this block while the group itself is inactive or disabled,
            // and it lets a group with allowSwitchOff set have no toggle on; this stub has neither
            // check, so a group always forces a toggle back on, as Unity does with allowSwitchOff
            // off, its default.
            if (m_Group != null && IsActive() && (m_IsOn || !m_Group.AnyTogglesOn()))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, sendCallback);
            }
            // Unity invokes onValueChanged with the final m_IsOn even when the group forced the
            // toggle back on; this stub sends no callback in that case.
            if (sendCallback && m_IsOn == value) onValueChanged.Invoke(m_IsOn);
        }

        protected override void OnEnable() => SetGroup(m_Group, false);
        protected override void OnDisable() => m_Group?.Unregister(this);
        public virtual void OnSubmit(BaseEventData eventData) { if (Usable) isOn = !isOn; }
    }

    // Keeps one registered (active) Toggle on.
    public class ToggleGroup : UIBehaviour
    {
        // Runtime state: a copy made by Instantiate starts with its own empty list.
        List<Toggle> _toggles;
        int _listOwnerId;
        List<Toggle> Toggles
        {
            get
            {
                if (_toggles == null || _listOwnerId != id) { _toggles = new List<Toggle>(); _listOwnerId = id; }
                _toggles.RemoveAll(t => t == null);
                return _toggles;
            }
        }

        internal void Register(Toggle t) { if (!Toggles.Contains(t)) Toggles.Add(t); }
        internal void Unregister(Toggle t) => Toggles.Remove(t);

        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            foreach (var t in Toggles.ToArray())
                if (t != toggle) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
        }

        internal bool AnyTogglesOn() => Toggles.Exists(t => t.isOn);

        // One toggle must be on: the first is turned on if none is.
        protected virtual void Start()
        {
            var list = Toggles;
            if (!AnyTogglesOn() && list.Count != 0)
            {
                list[0].isOn = true;
                NotifyToggleOn(list[0], true);
            }
            var on = list.FindAll(t => t.isOn);
            for (int i = 1; i < on.Count; i++) on[i].isOn = false;
        }
    }

    // Value kept within [minValue, maxValue]; onValueChanged on change.
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        /// <summary>
        /// Unity's Slider also has a wholeNumbers option that rounds the value; this stub has none
        /// and keeps fractions.
        /// </summary>
        [SerializeField] float m_MinValue = 0f, m_MaxValue = 1f;
        [SerializeField] protected float m_Value;

        public SliderEvent onValueChanged { get; } = new SliderEvent();
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
        public virtual float value { get => m_Value; set => Set(value, true); }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }
    }

    // Scroll view: normalized positions held and clamped to 0..1 (0 = left / bottom).
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] bool m_Horizontal = true, m_Vertical = true;
        public bool horizontal => m_Horizontal;
        public bool vertical => m_Vertical;
        public float horizontalNormalizedPosition { get; set => field = Mathf.Clamp(value, 0f, 1f); }
        public float verticalNormalizedPosition { get; set => field = Mathf.Clamp(value, 0f, 1f); } = 1f;
    }
}
