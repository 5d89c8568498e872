// Stand-in for TextMeshPro (TMPro): text, input field and dropdown components that hold their
// values and fire onValueChanged when the value changes.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { Left, Center, Right, Midline, MidlineLeft, MidlineRight }

    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public TextAlignmentOptions alignment = TextAlignmentOptions.Left;
        public float fontSize = 36;
        public virtual string text { get => m_text; set => m_text = value; }
        public void SetText(string sourceText) => text = sourceText;
        /// <summary>A plain measure: each character half the font size wide, one line high.</summary>
        public Vector2 GetPreferredValues() => new Vector2((text ?? "").Length * fontSize * 0.5f, fontSize);
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        /// <summary>
        /// Setting text here only stores it, unlike TMP_InputField, whose text setter also sends
        /// onValueChanged.
        /// </summary>
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class TMP_Dropdown : Selectable
    {
        [System.Serializable]
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] int m_Value;
        public List<OptionData> options = new List<OptionData>();
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public int value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp(value, 0, Mathf.Max(0, options.Count - 1));
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
        public void AddOptions(List<OptionData> list) => options.AddRange(list);
        public void AddOptions(List<string> list) => options.AddRange(list.Select(s => new OptionData(s)));
        public void ClearOptions() { options.Clear(); m_Value = 0; }
    }
}
