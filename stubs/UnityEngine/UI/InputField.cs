// Stand-in for UnityEngine.UI.InputField (Unity UI package).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string _text = "";
        private bool _selectAll;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public OnValidateInput onValidateInput { get; set; }

        public int characterLimit { get; set; }

        // As Unity's single-line field: a set text also goes through onValidateInput and characterLimit.
        public string text
        {
            get => _text;
            set
            {
                if (_text == value) return;
                value = (value ?? "").Replace("\0", "").Replace("\n", "").Replace("\t", "");
                if (onValidateInput != null)
                {
                    _text = "";
                    int count = characterLimit > 0 ? Math.Min(characterLimit, value.Length) : value.Length;
                    for (int i = 0; i < count; i++)
                    {
                        char c = onValidateInput(_text, _text.Length, value[i]);
                        if (c != 0) _text += c;
                    }
                }
                else
                {
                    _text = characterLimit > 0 && value.Length > characterLimit ? value.Substring(0, characterLimit) : value;
                }
                onValueChanged.Invoke(_text);
            }
        }

        // Focuses the field; as in Unity the whole text is then selected, so the next typed character replaces it.
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            _selectAll = true;
        }

        // Host call: the player types these characters into the field. Each one goes through onValidateInput
        // (rejected when it returns '\0'), respects characterLimit, and fires onValueChanged when appended.
        public void SendText(string characters)
        {
            if (!IsActive() || !IsInteractable()) return;
            foreach (char ch in characters)
            {
                if (ch < ' ') continue;
                char c = onValidateInput != null ? onValidateInput(_text, _selectAll ? 0 : _text.Length, ch) : ch;
                if (c == 0) continue;
                if (_selectAll)
                {
                    _text = "";
                    _selectAll = false;
                }
                if (characterLimit > 0 && _text.Length >= characterLimit) continue;
                _text += c;
                onValueChanged.Invoke(_text);
            }
        }
    }
}
