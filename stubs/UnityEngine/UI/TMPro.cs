// Stand-in for the Unity engine: the TextMesh Pro package (TMP_Text, TextMeshProUGUI, TextMeshPro,
// TMP_InputField, TMP_Dropdown). Nothing is drawn; the components hold their values and fire their
// events as the package's do.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft = 257, Center = 514 }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public float fontSize { get; set; } = 36f;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public bool enableAutoSizing { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    // The 3D text: drawn by a renderer whose sorting order it holds.
    public class TextMeshPro : TMP_Text
    {
        public int sortingOrder { get; set; }
    }

    public class TMP_InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    // value stays within the options (it can't move while there are none) and fires onValueChanged
    // when it changes.
    public class TMP_Dropdown : Selectable
    {
        [System.Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public string text { get => m_Text; set => m_Text = value; }
        }
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        public List<OptionData> options { get => m_Options; set => m_Options = value; }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                m_OnValueChanged.Invoke(m_Value);
            }
        }
        public void AddOptions(List<string> options) { foreach (string s in options) m_Options.Add(new OptionData(s)); }
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; }
    }
}
