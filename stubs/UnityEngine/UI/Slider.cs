// Stand-in for the Unity engine: UnityEngine.UI.Slider (value kept within min..max; a change raises onValueChanged).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        float m_min, m_max = 1f, m_value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue { get => m_min; set { m_min = value; Set(m_value); } }
        public float maxValue { get => m_max; set { m_max = value; Set(m_value); } }
        public float value { get => m_value; set => Set(value); }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, Math.Min(m_min, m_max), Math.Max(m_min, m_max));
            if (v == m_value) return;
            m_value = v;
            onValueChanged.Invoke(v);
        }
    }
}
