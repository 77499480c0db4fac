// Stand-in for TextMesh Pro: TMP_InputField, a text input box. Setting text cuts it to
// characterLimit (0 = no limit) and raises onValueChanged when it changes. onValidateInput is
// the game's check of each typed character (it answers '\0' to refuse one).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        public class OnChangeEvent : UnityEvent<string>
        {
        }

        string _text = "";

        public OnValidateInput onValidateInput;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public int characterLimit;

        public string text
        {
            get { return _text; }
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == _text) return;
                _text = v;
                onValueChanged.Invoke(_text);
            }
        }
    }
}
