// Stand-in for Unity UI Extensions: RangeSlider (a slider with a low and a high handle) and
// BoxSlider (a two-axis slider). Nothing is drawn; they hold their values within the scene's
// range (0..1 unless set) and fire onValueChanged when they change. src/ also calls them under
// names the package lacks (RangeSlider.SetValues, dcp, SetProgress, value, V2; BoxSlider.iph, ipj,
// value2, MinValue, MaxValue): those are members here too, read from their call sites.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class RangeSlider : Selectable
    {
        [Serializable]
        public class RangeSliderEvent : UnityEvent<float, float> { }

        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_LowValue, m_HighValue = 1f;
        [SerializeField] RangeSliderEvent m_OnValueChanged = new RangeSliderEvent();

        public RangeSliderEvent OnValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public float MinValue { get => m_MinValue; set { m_MinValue = value; Set(m_LowValue, m_HighValue); } }
        public float MaxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_LowValue, m_HighValue); } }

        // The low handle stays between MinValue and the high handle, the high one between the low
        // handle and MaxValue.
        public float LowValue { get => m_LowValue; set => Set(value, m_HighValue); }
        public float HighValue { get => m_HighValue; set => Set(m_LowValue, value); }

        // Both handles at once; the progress bars set the low one to 0 and the high one to the
        // share done (0..1), and read it back from value.
        public void SetValues(float low, float high) => Set(low, high);
        public void dcp(float low, float high) => Set(low, high);
        public void SetProgress(float low, float high) => Set(low, high);

        // The high handle: the progress shown (WallRebarGenerator sets value and V2 to the share done).
        public float value { get => HighValue; set => HighValue = value; }
        public float V2 { get => HighValue; set => HighValue = value; }

        void Set(float low, float high)
        {
            float newLow = Mathf.Clamp(low, m_MinValue, m_MaxValue);
            float newHigh = Mathf.Clamp(high, newLow, m_MaxValue);
            if (newLow == m_LowValue && newHigh == m_HighValue) return;
            m_LowValue = newLow;
            m_HighValue = newHigh;
            m_OnValueChanged.Invoke(m_LowValue, m_HighValue);
        }
    }

    public class BoxSlider : Selectable
    {
        [Serializable]
        public class BoxSliderEvent : UnityEvent<float, float> { }

        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value, m_ValueY;
        [SerializeField] BoxSliderEvent m_OnValueChanged = new BoxSliderEvent();

        public BoxSliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        // The handle's X and Y, each within the scene's range.
        public float value { get => m_Value; set => Set(value, m_ValueY); }
        public float value2 { get => m_ValueY; set => Set(m_Value, value); }

        // X and Y again: FemNetController reads iph and ipj as the wind direction's x and z, where
        // its twin reads value and value2; PanelController shows MinValue and MaxValue in the X and
        // Y labels.
        public float iph => value;
        public float ipj => value2;
        public float MinValue => value;
        public float MaxValue => value2;

        void Set(float x, float y)
        {
            float newX = Mathf.Clamp(x, m_MinValue, m_MaxValue);
            float newY = Mathf.Clamp(y, m_MinValue, m_MaxValue);
            if (newX == m_Value && newY == m_ValueY) return;
            m_Value = newX;
            m_ValueY = newY;
            m_OnValueChanged.Invoke(m_Value, m_ValueY);
        }
    }
}
