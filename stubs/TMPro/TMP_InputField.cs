// Stand-in for TMPro.TMP_InputField: holds its text (setting it fires onValueChanged when it
// changes, and shows it on the text component, the placeholder only while empty). Selecting it
// fires onSelect and activates it: it is focused from the next frame (ActivateInputField does the
// same). While focused it takes the keys of each frame (letters, digits, space and punctuation
// type; Backspace deletes; Return submits: onSubmit, then focus is lost; Escape cancels and
// restores the text it had) and the text the host types (UnityHost.TypeText). Losing focus fires
// onEndEdit; deselecting also fires onDeselect. Part of the stand-ins for outside code (see
// README, "Stand-ins").
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IUpdateSelectedHandler, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] protected string m_Text = "";
        [SerializeField] bool m_ReadOnly;
        [SerializeField] bool m_RestoreOriginalTextOnEscape = true;
        [SerializeField] bool m_ShouldActivateOnSelect = true;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] SelectionEvent m_OnDeselect = new SelectionEvent();

        bool m_AllowInput, m_ShouldActivateNextUpdate, m_WasCanceled;
        string m_OriginalText = "";

        protected TMP_InputField() { }

        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }

        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public SelectionEvent onSelect { get => m_OnSelect; set => m_OnSelect = value; }
        public SelectionEvent onDeselect { get => m_OnDeselect; set => m_OnDeselect = value; }

        public string text { get => m_Text; set => SetText(value, true); }

        /// <summary>Whether it takes the keyboard now.</summary>
        public bool isFocused => m_AllowInput;

        protected virtual void SetText(string value, bool sendCallback = true)
        {
            value = (value ?? "").Replace("\0", string.Empty);
            if (m_Text == value) return;
            m_Text = value;
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        // ---- focus ----

        /// <summary>Focuses the field from the next frame (it becomes the selected object).</summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            if (isFocused) return;
            m_ShouldActivateNextUpdate = true;
        }

        void ActivateInputFieldInternal()
        {
            var es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject != gameObject) es.SetSelectedGameObject(gameObject);
            m_AllowInput = true;
            m_OriginalText = m_Text;
            m_WasCanceled = false;
        }

        /// <summary>Ends the edit: the text goes back if it was cancelled, then onEndEdit.</summary>
        public void DeactivateInputField(bool clearSelection = false)
        {
            m_ShouldActivateNextUpdate = false;
            if (!m_AllowInput) return;
            m_AllowInput = false;
            if (m_WasCanceled && m_RestoreOriginalTextOnEscape) text = m_OriginalText;
            m_OnEndEdit.Invoke(m_Text);
            UpdateLabel();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            m_OnSelect.Invoke(m_Text);
            if (m_ShouldActivateOnSelect) ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
            m_OnDeselect.Invoke(m_Text);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (!isFocused) m_ShouldActivateNextUpdate = true;
        }

        /// <summary>
        /// Empty in this stub, while TMP_InputField reads the keyboard events of the selected field
        /// here; this stub reads keys once per frame in LateUpdate through ProcessKeys instead.
        /// </summary>
        public virtual void OnUpdateSelected(BaseEventData eventData) { }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        protected virtual void LateUpdate()
        {
            if (m_ShouldActivateNextUpdate)
            {
                m_ShouldActivateNextUpdate = false;
                if (!isFocused)
                {
                    ActivateInputFieldInternal();
                    return;
                }
            }
            if (!isFocused) return;
            var es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject != gameObject)
            {
                DeactivateInputField();
                return;
            }
            ProcessKeys();
        }

        // ---- typing ----

        void ProcessKeys()
        {
            // Edits only at the end of the text: Backspace removes the last character and typed
            // characters are appended. TMP_InputField edits at a caret or selection and checks its
            // character limit and content type; this stub has none of these.
            foreach (var e in Input.GuiEvents())
            {
                if (e.type != EventType.KeyDown) continue;
                switch (e.keyCode)
                {
                    case KeyCode.Backspace:
                        if (!m_ReadOnly && m_Text.Length > 0) text = m_Text.Substring(0, m_Text.Length - 1);
                        continue;
                    // Return always submits in this stub; in TMP_InputField a multi-line field set
                    // to add new lines inserts one instead.
                    case KeyCode.Return:
                    case KeyCode.KeypadEnter:
                        Submit();
                        return;
                    case KeyCode.Escape:
                        m_WasCanceled = true;
                        DeactivateInputField();
                        return;
                }
                // Only the keys KeyChar maps give text, unlike TMP_InputField, which types the
                // character each key event carries. Other punctuation, shifted symbols and
                // keyboard layouts give nothing here, though text typed through the host still
                // appends any character.
                char c = KeyChar(e.keyCode, e.shift);
                if (c != '\0') Append(c.ToString());
            }
            foreach (var piece in UnityHost.TakeTypedText())
            {
                if (!isFocused) return;
                foreach (char c in piece)
                {
                    if (c == '\n' || c == '\r') { Submit(); return; }
                    if (c == '\b') { if (!m_ReadOnly && m_Text.Length > 0) text = m_Text.Substring(0, m_Text.Length - 1); continue; }
                    Append(c.ToString());
                }
            }
        }

        void Append(string s)
        {
            if (m_ReadOnly) return;
            text = m_Text + s;
        }

        void Submit()
        {
            m_OnSubmit.Invoke(m_Text);
            DeactivateInputField();
        }

        static char KeyChar(KeyCode key, bool shift)
        {
            if (key >= KeyCode.A && key <= KeyCode.Z)
            {
                char c = (char)('a' + (key - KeyCode.A));
                return shift ? char.ToUpperInvariant(c) : c;
            }
            if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9) return (char)('0' + (key - KeyCode.Alpha0));
            if (key >= KeyCode.Keypad0 && key <= KeyCode.Keypad9) return (char)('0' + (key - KeyCode.Keypad0));
            switch (key)
            {
                case KeyCode.Space: return ' ';
                case KeyCode.Period: case KeyCode.KeypadPeriod: return '.';
                case KeyCode.Comma: return ',';
                case KeyCode.Minus: case KeyCode.KeypadMinus: return shift ? '_' : '-';
                case KeyCode.Slash: return '/';
            }
            return '\0';
        }
    }
}
