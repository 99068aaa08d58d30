using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[AddComponentMenu("UI/Awesome Toggle")]
[RequireComponent(typeof(Image))]
/// <summary>
/// A 2 State button that can be On or Off and displays custom Graphics for each state. Can be part of a ToggleGroup.
/// </summary>
public class AwesomeToggle : Selectable, IToggle, IPointerClickHandler, ISubmitHandler
{
    [SerializeField] private Sprite UpSpriteForOffState;
    [SerializeField] private Sprite DownSpriteForOffState;
    
    [SerializeField] private Sprite UpSpriteForOnState;
    [SerializeField] private Sprite DownSpriteForOnState;
    
    [SerializeField] private Sprite DisabledSprite;

    /// <summary>
    /// UnityEvent callback for when the toggle is toggled.
    /// </summary>
    [Serializable]
    public class AwesomeToggleEvent : UnityEvent<bool> {}

    [SerializeField]
    private AwesomeToggleGroup    _group;

    /// <summary>
    /// Group the toggle belongs to.
    /// </summary>
    public AwesomeToggleGroup group 
    {
        get { return _group; }
        set
        {
            _group = value;
            SetToggleGroup(_group, true);
        }
    }

    public AwesomeToggleEvent onValueChanged;

    // Whether the toggle is on
    bool _isOn;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Passes false because _group already holds the serialized group. Registering with it is
        // all that is needed.
        SetToggleGroup(_group, false);
        onValueChanged.AddListener(SetUpSprite);
    }

    protected override void OnDisable()
    {
        onValueChanged.RemoveListener(SetUpSprite);
        // Passes null without storing it, so the serialized group is kept for the next OnEnable.
        SetToggleGroup(null, false);
        base.OnDisable();
    }

    /// <summary>
    /// Is the toggle currently on or off? Setting the value sends the OnValueChanged callback. Use SetIsOnWithoutCallback method if no callback should be sent.
    /// </summary>
    public bool isOn { get { return _isOn; } set { Set(value, true); } }

    /// <summary>
    /// Set isOn without invoking onValueChanged callback.
    /// </summary>
    /// <param name="isOn">New Value for isOn.</param>
    public void SetIsOnWithoutCallback(bool isOn)
    {
        Set(isOn, false);
    }

    /// <summary>
    /// Set the value of the toggle, optionally triggering the callback.
    /// </summary>
    /// <param name="value">New value.</param>
    /// <param name="sendCallback">Should the callback be sent.</param>
    public void Set(bool value, bool sendCallback = true)
    {
        if (_isOn == value)
            return;

        _isOn = value;
        if (group != null && IsActive())
        {
            // Inside a group the toggle is forced back on when turning it off would leave no
            // toggle on and switching off is not allowed.
            if (_isOn || (!group.AnyTogglesOn() && !group.allowSwitchOff))
            {
                _isOn = true;
                group.NotifyToggleOn(this);
            }
        }            

        // The callback gets the final value, which may still be true after a blocked switch-off.
        if (sendCallback)
            onValueChanged.Invoke(_isOn);
            
        // Always set the current state
        SetUpSprite(_isOn);
    }

    /// <summary>
    /// Handling for when the toggle is pressed.
    /// </summary>
    /// <param name="eventData"></param>
    public override void OnPointerDown(PointerEventData eventData)
    {
        if (IsInteractable() && eventData.button == PointerEventData.InputButton.Left)
        {
            // The pressed sprite is picked at press time from the state before the toggle, so the
            // press shows the right On or Off variant.
            SpriteState state = spriteState;
            state.pressedSprite = isOn ? DownSpriteForOnState : DownSpriteForOffState;
            spriteState = state;
            base.OnPointerDown(eventData);
        }
        
    }

    /// <summary>
    /// Handling for when the toggle is clicked.
    /// </summary>
    /// <param name="eventData"></param>
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        InternalToggle();
    }
    /// <summary>
    /// Handling for when the toggle is submitted.
    /// </summary>
    /// <param name="eventData"></param>
    public virtual void OnSubmit(BaseEventData eventData)
    {
        InternalToggle();
    }

    // Perform the toggle
    private void InternalToggle()
    {
        // The non-short-circuit | evaluates both checks, and the result is the same as ||.
        if (!IsActive() | !IsInteractable())
            return;
        
        isOn = !isOn;
    }

    /// <summary>
    /// Change the group the toggle belongs to.
    /// </summary>
    /// <param name="newGroup">The new group.</param>
    /// <param name="setMemberValue">Whether to store the new group.</param>
    void SetToggleGroup(AwesomeToggleGroup newGroup, bool setMemberValue)
    {
        AwesomeToggleGroup oldGroup = _group;
        
        // Sometimes IsActive returns false in OnDisable so don't check for it.
        // Rather remove the toggle too often than too little.
        if (_group != null)
            _group.UnregisterToggle(this);

        // At runtime the group variable should be set but not when called from OnEnable or OnDisable.
        if (setMemberValue)
            _group = newGroup;

        // Only register to the new group if this Toggle is active.
        if (newGroup != null && IsActive())
            newGroup.RegisterToggle(this);

        // If we are in a new group, and this toggle is on, notify group.
        // Note: Don't refer to _group here as it's not guaranteed to have been set.
        if (newGroup != null && newGroup != oldGroup && isOn && IsActive())
            newGroup.NotifyToggleOn(this);
    }

    /// <summary>
    /// Only swaps the normal sprite. Pressed and disabled sprites come from the Selectable sprite
    /// state.
    /// </summary>
    private void SetUpSprite(bool state)
    {
        image.sprite = state ? UpSpriteForOnState : UpSpriteForOffState;
    }
}
