// Stand-in for the Unity engine: the UnityEngine.UI controls. Nothing is clicked by itself: a test
// invokes Button.onClick or sets Toggle.isOn where a person would tap.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>The base of the controls a person interacts with.</summary>
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        internal override void OnCloned(Dictionary<Object, Object> map) { onClick = new ButtonClickedEvent(); }
    }

    /// <summary>A toggle in a group that does not allow all off stays on when it is the last one on, as in the engine.</summary>
    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        bool isOnValue;
        ToggleGroup groupValue;

        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>Setting a new value turns the group's other toggles off and raises onValueChanged, as the engine does.</summary>
        public bool isOn
        {
            get { return isOnValue; }
            set
            {
                if (isOnValue == value) return;
                isOnValue = value;
                if (groupValue != null && groupValue.isActiveAndEnabled && isActiveAndEnabled
                    && (isOnValue || !groupValue.AnyTogglesOn() && !groupValue.allowSwitchOff))
                {
                    isOnValue = true;
                    groupValue.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(isOnValue);
            }
        }

        public ToggleGroup group
        {
            get { return groupValue; }
            set
            {
                if (groupValue != null) groupValue.toggles.Remove(this);
                groupValue = value;
                JoinGroup();
            }
        }

        void JoinGroup()
        {
            if (groupValue == null || !isActiveAndEnabled) return;
            if (!groupValue.toggles.Contains(this)) groupValue.toggles.Add(this);
            if (isOnValue) groupValue.NotifyToggleOn(this);
        }

        void OnEnable() { JoinGroup(); }

        void OnDisable() { if (groupValue != null) groupValue.toggles.Remove(this); }

        internal override void OnCloned(Dictionary<Object, Object> map)
        {
            onValueChanged = new ToggleEvent();
            Object mapped;
            if (groupValue != null && map.TryGetValue(groupValue, out mapped)) groupValue = (ToggleGroup)mapped;
        }
    }

    /// <summary>Keeps the active toggles that joined it; all off is not allowed (the engine's default).</summary>
    public class ToggleGroup : MonoBehaviour
    {
        internal List<Toggle> toggles = new List<Toggle>();
        internal bool allowSwitchOff;

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in toggles.ToArray())
                if (t != toggle) t.isOn = false;
        }

        public bool AnyTogglesOn() { return toggles.Exists(t => t.isOn); }

        public void SetAllTogglesOff()
        {
            bool old = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle t in toggles.ToArray()) t.isOn = false;
            allowSwitchOff = old;
        }

        /// <summary>A copy starts empty: its toggles join it when they are enabled.</summary>
        internal override void OnCloned(Dictionary<Object, Object> map) { toggles = new List<Toggle>(); }
    }

    public class Slider : Selectable
    {
        float valueField;
        float maxValueField = 1f;

        public float minValue { get; set; }
        /// <summary>Changing the range clamps the value into it.</summary>
        public float maxValue { get { return maxValueField; } set { maxValueField = value; this.value = valueField; } }
        /// <summary>Clamped between minValue and maxValue.</summary>
        public float value { get { return valueField; } set { valueField = Mathf.Clamp(value, minValue, maxValue); } }
    }
}
