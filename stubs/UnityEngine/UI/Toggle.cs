// Stand-in for the Unity engine: UnityEngine.UI.Toggle and ToggleGroup (isOn raises onValueChanged; a group keeps one toggle on).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        bool m_isOn;
        ToggleGroup m_group;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group { get => m_group; set => SetGroup(value, true); }

        // As Unity does, a toggle is a member of its group only while it is active and enabled.
        void OnEnable() => SetGroup(m_group, false);
        void OnDisable() => SetGroup(null, false);

        void SetGroup(ToggleGroup newGroup, bool setMember)
        {
            m_group?.UnregisterToggle(this);
            if (setMember) m_group = newGroup;
            if (newGroup != null && isActiveAndEnabled) newGroup.RegisterToggle(this);
            if (newGroup != null && m_isOn && isActiveAndEnabled) newGroup.NotifyToggleOn(this);
        }

        public bool isOn
        {
            get => m_isOn;
            set
            {
                if (m_isOn == value) return;
                m_isOn = value;
                if (m_group != null && isActiveAndEnabled && (m_isOn || (!m_group.AnyTogglesOn() && !m_group.allowSwitchOff)))
                {
                    m_isOn = true;
                    m_group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(m_isOn);
            }
        }

        // As isOn, without raising onValueChanged.
        public void SetIsOnWithoutNotify(bool value)
        {
            ToggleEvent listeners = onValueChanged;
            onValueChanged = new ToggleEvent();
            isOn = value;
            onValueChanged = listeners;
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        List<Toggle> m_toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        internal void RegisterToggle(Toggle t) { if (!m_toggles.Contains(t)) m_toggles.Add(t); }
        internal void UnregisterToggle(Toggle t) => m_toggles.Remove(t);

        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in m_toggles.ToArray()) if (t != toggle) t.isOn = false;
        }

        public bool AnyTogglesOn() => m_toggles.Any(t => t.isOn);

        public void SetAllTogglesOff()
        {
            bool old = allowSwitchOff;
            allowSwitchOff = true;
            foreach (var t in m_toggles.ToArray()) t.isOn = false;
            allowSwitchOff = old;
        }

        // A clone starts with no members: its toggles join it as they are enabled.
        internal override void ResetLifecycle()
        {
            base.ResetLifecycle();
            m_toggles = new List<Toggle>();
        }
    }
}
