// Stand-in for TMPro.TMP_Dropdown: a list of options and the chosen index. Setting value clamps
// it to the options and fires onValueChanged when it changes (not when there are no options, as
// TextMesh Pro does); SetValueWithoutNotify does not fire it; the caption text and image follow
// the chosen option. A click or submit opens the list (IsExpanded) and choosing an item sets the
// value and closes it (the host's UnityHost.ChooseOption acts so); no list objects are built.
// Part of the stand-ins for outside code (see README, "Stand-ins").
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;

            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(Sprite image) { m_Image = image; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }

            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
        }

        [Serializable]
        public class OptionDataList
        {
            [SerializeField] List<OptionData> m_Options = new List<OptionData>();

            public List<OptionData> options { get => m_Options; set => m_Options = value; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] TMP_Text m_CaptionText;
        [SerializeField] Image m_CaptionImage;
        [SerializeField] int m_Value;
        [SerializeField] OptionDataList m_Options = new OptionDataList();
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        bool m_Expanded;

        protected TMP_Dropdown() { }

        public List<OptionData> options
        {
            get => m_Options.options;
            set { m_Options.options = value; RefreshShownValue(); }
        }

        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public int value { get => m_Value; set => SetValue(value, true); }

        public void SetValueWithoutNotify(int input) => SetValue(input, false);

        void SetValue(int input, bool sendCallback)
        {
            if (input == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }

        public bool IsExpanded => m_Expanded;

        /// <summary>The caption shows the chosen option's text and image.</summary>
        public void RefreshShownValue()
        {
            OptionData data = options.Count > 0 && m_Value >= 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : null;
            if (m_CaptionText != null) m_CaptionText.text = data?.text ?? "";
            if (m_CaptionImage != null)
            {
                m_CaptionImage.sprite = data?.image;
                m_CaptionImage.enabled = m_CaptionImage.sprite != null;
            }
        }

        public void AddOptions(List<OptionData> options)
        {
            this.options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (var s in options) this.options.Add(new OptionData(s));
            RefreshShownValue();
        }

        public void AddOptions(List<Sprite> options)
        {
            foreach (var s in options) this.options.Add(new OptionData(s));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        // ---- the list ----

        /// <summary>Opens the list (when active and interactable).</summary>
        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_Expanded) return;
            m_Expanded = true;
        }

        public void Hide() => m_Expanded = false;

        /// <summary>What choosing the item at index in the open list does: sets the value and closes it.</summary>
        internal void ChooseItem(int index)
        {
            if (!m_Expanded) return;
            value = index;
            Hide();
        }

        public virtual void OnPointerClick(PointerEventData eventData) => Show();

        public virtual void OnSubmit(BaseEventData eventData) => Show();

        public virtual void OnCancel(BaseEventData eventData) => Hide();

        protected override void OnDisable()
        {
            m_Expanded = false;
            base.OnDisable();
        }

        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }
    }
}
