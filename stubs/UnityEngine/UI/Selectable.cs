// Stand-in for UnityEngine.UI.Selectable (interactable, target graphic, transition, sprite state,
// colours, pointer/select state and its virtual handlers), SpriteState, ColorBlock and Button (a
// pointer click or submit on an active, interactable button invokes onClick). Interactable
// follows the CanvasGroups above as in Unity. The sprite-swap transition sets the image's
// override sprite; colour tints are kept as state only (nothing is drawn). Part of the Unity
// stand-in (see README, "Stand-ins").
using System;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct SpriteState : IEquatable<SpriteState>
    {
        [SerializeField] Sprite m_HighlightedSprite;
        [SerializeField] Sprite m_PressedSprite;
        [SerializeField] Sprite m_SelectedSprite;
        [SerializeField] Sprite m_DisabledSprite;

        public Sprite highlightedSprite { get => m_HighlightedSprite; set => m_HighlightedSprite = value; }
        public Sprite pressedSprite { get => m_PressedSprite; set => m_PressedSprite = value; }
        public Sprite selectedSprite { get => m_SelectedSprite; set => m_SelectedSprite = value; }
        public Sprite disabledSprite { get => m_DisabledSprite; set => m_DisabledSprite = value; }

        public bool Equals(SpriteState other) =>
            highlightedSprite == other.highlightedSprite && pressedSprite == other.pressedSprite &&
            selectedSprite == other.selectedSprite && disabledSprite == other.disabledSprite;
    }

    [Serializable]
    public struct ColorBlock : IEquatable<ColorBlock>
    {
        [SerializeField] Color m_NormalColor;
        [SerializeField] Color m_HighlightedColor;
        [SerializeField] Color m_PressedColor;
        [SerializeField] Color m_SelectedColor;
        [SerializeField] Color m_DisabledColor;
        [SerializeField] float m_ColorMultiplier;
        [SerializeField] float m_FadeDuration;

        public Color normalColor { get => m_NormalColor; set => m_NormalColor = value; }
        public Color highlightedColor { get => m_HighlightedColor; set => m_HighlightedColor = value; }
        public Color pressedColor { get => m_PressedColor; set => m_PressedColor = value; }
        public Color selectedColor { get => m_SelectedColor; set => m_SelectedColor = value; }
        public Color disabledColor { get => m_DisabledColor; set => m_DisabledColor = value; }
        public float colorMultiplier { get => m_ColorMultiplier; set => m_ColorMultiplier = value; }
        public float fadeDuration { get => m_FadeDuration; set => m_FadeDuration = value; }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            m_NormalColor = new Color32(255, 255, 255, 255),
            m_HighlightedColor = new Color32(245, 245, 245, 255),
            m_PressedColor = new Color32(200, 200, 200, 255),
            m_SelectedColor = new Color32(245, 245, 245, 255),
            m_DisabledColor = new Color32(200, 200, 200, 128),
            m_ColorMultiplier = 1f,
            m_FadeDuration = 0.1f,
        };

        public bool Equals(ColorBlock other) =>
            normalColor == other.normalColor && highlightedColor == other.highlightedColor && pressedColor == other.pressedColor &&
            selectedColor == other.selectedColor && disabledColor == other.disabledColor &&
            colorMultiplier == other.colorMultiplier && fadeDuration == other.fadeDuration;
    }

    [DisallowMultipleComponent]
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler,
        ISelectHandler, IDeselectHandler, ICopiedByInstantiate
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }

        protected enum SelectionState { Normal = 0, Highlighted = 1, Pressed = 2, Selected = 3, Disabled = 4 }

        [SerializeField] Transition m_Transition = Transition.ColorTint;
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] SpriteState m_SpriteState;
        [SerializeField] bool m_Interactable = true;

        // Not a serialized field here, so that a project subclass gets no placeholder child for it:
        // unset, it is the object's own Graphic (what Unity's editor puts there). Instantiate copies it.
        Graphic m_TargetGraphic;
        bool m_TargetGraphicSet;

        bool isPointerInside, isPointerDown, hasSelection;

        protected Selectable() { }

        public Transition transition { get => m_Transition; set { m_Transition = value; OnSetProperty(); } }
        public ColorBlock colors { get => m_Colors; set { m_Colors = value; OnSetProperty(); } }
        public SpriteState spriteState { get => m_SpriteState; set { m_SpriteState = value; OnSetProperty(); } }

        /// <summary>The graphic the transitions act on; unset, the object's own Graphic.</summary>
        public Graphic targetGraphic
        {
            get => m_TargetGraphicSet ? m_TargetGraphic : (gameObject != null ? GetComponent<Graphic>() : null);
            set { m_TargetGraphic = value; m_TargetGraphicSet = true; OnSetProperty(); }
        }

        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                var es = EventSystem.current;
                if (!m_Interactable && es != null && es.currentSelectedGameObject == gameObject && !es.alreadySelecting)
                    es.SetSelectedGameObject(null);
                OnSetProperty();
            }
        }

        /// <summary>Interactable, and no enabled CanvasGroup above says otherwise.</summary>
        public virtual bool IsInteractable() => m_Interactable && CanvasGroup.GroupsAllow(gameObject, g => g.interactable);

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable()) return SelectionState.Disabled;
                if (isPointerDown) return SelectionState.Pressed;
                if (hasSelection) return SelectionState.Selected;
                if (isPointerInside) return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            var es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject == gameObject) hasSelection = true;
            isPointerDown = false;
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            InstantClearState();
            base.OnDisable();
        }

        protected virtual void InstantClearState()
        {
            isPointerInside = false;
            isPointerDown = false;
            hasSelection = false;
            // Clearing resets only the sprite swap. Unity's Selectable also sends the colour tint
            // back to white, and fires the normal trigger when the transition is Animation.
            if (m_Transition == Transition.SpriteSwap && image != null) image.overrideSprite = null;
        }

        void OnSetProperty() => DoStateTransition(currentSelectionState, true);

        protected void EvaluateAndTransitionToSelectionState()
        {
            if (!IsActive()) return;
            DoStateTransition(currentSelectionState, false);
        }

        /// <summary>The sprite swap sets the image's override sprite to the state's sprite (none when normal).</summary>
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            if (gameObject == null || !gameObject.activeInHierarchy) return;
            // Only the sprite swap changes anything here. With the Animation transition no
            // Animator trigger is set, unlike Unity's Selectable, which fires the trigger for the
            // new state on the object's Animator.
            if (m_Transition != Transition.SpriteSwap || image == null) return;
            Sprite s = null;
            switch (state)
            {
                case SelectionState.Highlighted: s = m_SpriteState.highlightedSprite; break;
                case SelectionState.Pressed: s = m_SpriteState.pressedSprite; break;
                case SelectionState.Selected: s = m_SpriteState.selectedSprite; break;
                case SelectionState.Disabled: s = m_SpriteState.disabledSprite; break;
            }
            image.overrideSprite = s;
        }

        /// <summary>Makes this the EventSystem's selected object.</summary>
        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            var es = EventSystem.current;
            // The object is selected whatever its navigation setting, since this stub has none.
            // Unity's Selectable skips this selection when navigation mode is None, though the
            // pressed state still follows.
            if (IsInteractable() && es != null) es.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            isPointerInside = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            isPointerInside = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            hasSelection = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            hasSelection = false;
            EvaluateAndTransitionToSelectionState();
        }

        void ICopiedByInstantiate.CopyTo(object target, Func<Object, Object> remap)
        {
            var t = (Selectable)target;
            t.m_TargetGraphic = (Graphic)remap(m_TargetGraphic);
            t.m_TargetGraphicSet = m_TargetGraphicSet;
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        protected Button() { }

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }

        /// <summary>Clicks, shows the pressed state and goes back after the fade time.</summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            Press();
            if (!IsActive() || !IsInteractable()) return;
            DoStateTransition(SelectionState.Pressed, false);
            StartCoroutine(FinishSubmit());
        }

        IEnumerator FinishSubmit()
        {
            float end = Time.unscaledTime + colors.fadeDuration;
            while (Time.unscaledTime < end) yield return null;
            DoStateTransition(currentSelectionState, false);
        }
    }
}
