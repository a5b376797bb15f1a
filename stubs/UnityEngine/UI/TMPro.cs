// Stand-in for the Unity engine (not Unity's code): the TMPro text package: text components holding
// their text, and the input field (text, onEndEdit).
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        protected string m_text = "";
        public virtual string text { get => m_text; set => m_text = value; }
        public override string ToString() => base.ToString() + " \"" + m_text + "\"";
    }

    public class TextMeshProUGUI : TMP_Text { }

    // A user finishing an edit is: set text, then onEndEdit.Invoke(text) (what the host's `type` does).
    public class TMP_InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        string m_Text = "";
        public SubmitEvent onEndEdit { get; } = new SubmitEvent();
        public string text { get => m_Text; set => m_Text = (value ?? "").Replace("\0", ""); }
    }
}
