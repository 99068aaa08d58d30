using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Add eh Toggle to a column in order to awesome this toggle. Use sprites only for add a new aweomse looking to your Toggle.
/// </summary>
[RequireComponent(typeof(Image))]
public partial class AwesomeToggle : Selectable, IToggle, IPointerClickHandler, ISubmitHandler
{
    #region SHOW_ONLY_AT_INSPECTOR
    /// <summary>
    /// The sprite where the cursor isn't up and the Toggle is off.
    /// </summary>
    [SerializeField] private Sprite UpSpriteForOffState;
    /// <summary>
    /// The sprite where the cursor is down and the Toggle is off.
    /// </summary>
    [SerializeField] private Sprite DownSpriteForOffState;
    /// <summary>
    /// The sprite where the cursor isn't up and the Toggle is on.
    /// </summary>
    [SerializeField] private Sprite UpSpriteForOnState;
    /// <summary>
    /// The sprite where the cursor is down and the Toggle is on.
    /// </summary>
    [SerializeField] private Sprite DownSpriteForOnState;
    /// <summary>
    /// The sprite where the toggle is disabled.
    /// </summary>
    [SerializeField] private Sprite DisabledSprite;
    /// <summary>
    /// The group who manages the awesome togle.
    /// </summary>
    [SerializeField] private AwesomeToggleGroup _group;
    #endregion

    #region PUBLIC_PROPERTIES
    /// <summary>
    /// Get or Set the awesome toggle group who manage this .
    /// </summary>
    public AwesomeToggleGroup group
    {
        get
        {
            return _group;
        }
        set
        {
            // Assigning through the property re-registers with the new group; writing _group
            // directly skips registration.
            setToggleGroup(value, true);
        }
    }
    /// <summary>
    /// Get or Set the toggle value
    /// </summary>
    public bool isOn
    {
        get
        {
            return _isOn;
        }
        set
        {
            Set(value, true);
        }
    }
    #endregion

    #region UNITY_FUNCTIONS
    protected override void OnEnable()
    {
        base.OnEnable();
        // Re-registers with the serialized group on every enable, without changing the stored
        // reference.
        setToggleGroup(_group, false);
        // Sprite updates depend on this listener only while enabled; OnDisable removes it again.
        onValueChanged.AddListener(setUpSprite);
    }

    protected override void OnDisable()
    {
        onValueChanged.RemoveListener(setUpSprite);
        // Passing null with setMemberValue false leaves _group in place, so the next OnEnable can
        // register again.
        setToggleGroup(null, false);
        base.OnDisable();
    }
    #endregion

    #region PUBLIC_METHODS
    /// <summary>
    /// Use this method if you want to modify the toggle value and do not have any callback.
    /// </summary>
    /// <param name="isOn">The value where the toggle is going to be.</param>
    public void SetIsOnWithoutCallback(bool isOn)
    {
        Set(isOn, false);
    }

    /// <summary>
    /// Use this method if you want to modify the toggle value.
    /// </summary>
    /// <param name="value">The value where the toggle is going to be.</param>
    /// <param name="sendCallback">If true, the onValueChanged is going to be called</param>
    public void Set(bool value, bool sendCallback = true)
    {
        // Setting the same value returns early, so no callback fires and the sprite is not
        // refreshed.
        if (_isOn == value)
            return;

        _isOn = value;

        if (_group != null && IsActive())
        {
            // Turning off is refused when the group would end up with nothing on and switch-off is
            // not allowed; the toggle is forced back on instead.
            if (_isOn || (!_group.AnyTogglesOn() && !_group.allowSwitchOff))
            {
                _isOn = true;
                // The group is told about every toggle that ends up on, so it can turn the others
                // off.
                _group.NotifyToggleOn(this);
            }
        }

        if (sendCallback)
        {
            // if we want to send callbacks for toggle state changes
            // do that next.
            onValueChanged.Invoke(_isOn);
        }

        // Change the sprite.
        setUpSprite(_isOn);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        if (IsInteractable() && eventData.button == PointerEventData.InputButton.Left)
        {
            var state = this.spriteState;
            // The pressed sprite is chosen at press time from the current value, since the same
            // toggle shows different down sprites for on and off.
            state.pressedSprite = isOn ? DownSpriteForOnState : DownSpriteForOffState;
            this.spriteState = state;
            base.OnPointerDown(eventData);
        }
    }

    /// <summary>
    /// When any pointer button is released
    /// </summary>
    /// <param name="eventData">The information linked to the pointer event.</param>
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        internalToggle();
    }

    public virtual void OnSubmit(BaseEventData eventData)
    {
        internalToggle();
    }
    #endregion

    #region PRIVATE_METHODS
    /// <summary>
    /// Internal method where the toggle changes its value.
    /// </summary>
    private void internalToggle()
    {
        if (!IsActive() || !IsInteractable())
            return;

        // Goes through the isOn setter, so group rules and the callback apply.
        isOn = !isOn;
    }

    private void setToggleGroup(AwesomeToggleGroup newGroup, bool setMemberValue)
    {
        var oldGroup = _group;
        // Sometimes IsActive returns false in OnDisable so don't check for it.
        // Rather remove the toggle too often than too little.
        if (_group != null)
            _group.UnregisterToggle(this);

        // At runtime the group variable should be set to null manually since 
        // SetToggleGroup is also called when the ToggleGroup component is destroyed and the
        // group reference is not valid anymore.
        if (setMemberValue)
            _group = newGroup;

        // Inactive toggles are not registered; OnEnable registers them later.
        if (newGroup != null && IsActive())
            newGroup.RegisterToggle(this);

        // If we are in a new group, and this toggle is on, notify group.
        // Note: Don't refer to m_Group here as it's not guaranteed to have been set.
        if (newGroup != null && newGroup != oldGroup && isOn && IsActive())
            newGroup.NotifyToggleOn(this);
    }

    private void setUpSprite(bool state)
    {
        image.sprite = state ? UpSpriteForOnState : UpSpriteForOffState;
    }
    #endregion

    #region CALLBACKS
    public AwesomeToggleEvent onValueChanged = new AwesomeToggleEvent();
    #endregion

    private bool _isOn;

    [Serializable]
    public class AwesomeToggleEvent : UnityEvent<bool> { }
}
