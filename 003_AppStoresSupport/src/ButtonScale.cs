using UnityEngine;
using UnityEngine.EventSystems;

using DG.Tweening;

/// <summary>
/// Simple click feedback, the button will grow when the mouse is hovered over and shrink when a button click occures.
/// </summary>
public class ButtonScale : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler, IPointerDownHandler
{
	/// <summary>
	/// The target that is going to be animated, if no target is specified local transform is used.
	/// </summary>
	public Transform tweenTarget;
	
	/// <summary>
	/// The scale to apply to the transform when mouse is hovered over. (multiplied with the start scale)
	/// </summary>
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);

	/// <summary>
	/// The scale for the tweener to use when a button click is made. (multiplied with the start scale)
	/// </summary>
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);

	/// <summary>
	/// Length of animation in seconds.
	/// </summary>
	public float duration = 0.1f;

	/// <summary>
	/// Scale captured on first Start; hover and pressed scales are multiplied against it, so 1.1 on
	/// a base of 2 gives 2.2.
	/// </summary>
	protected Vector3 mScale;
	protected bool mStarted = false;

	// Whether or not something else is being pressed at the moment.
	private static bool isPressingSomething = false;

	// Whether our button is being highlighted at the moment
	// Needed in order to return the button to normal highlighted state if there was nothing pressed before.
	private bool isHighlighted; 

	/// <summary>
	/// Guarded by mStarted because the toggle methods call Start lazily if a pointer event arrives
	/// before Unity has run it.
	/// </summary>
	void Start() 
	{
		if (!mStarted) 
		{
			mStarted = true;
			if (tweenTarget == null) tweenTarget = transform;
			mScale = tweenTarget.localScale;
		}
	}

	/// <summary>
	/// Used to reset the animation to it's original state if it gets to dirty.
	/// </summary>
	public void Reset() 
	{
		if (!mStarted) Start();
		tweenTarget.DOComplete();
		tweenTarget.localScale = mScale;
		mStarted = false;
	}

	public void OnPointerEnter(PointerEventData eventData) 
	{
		toggleHoverScale(true);
	}

	public void OnPointerExit(PointerEventData eventData) 
	{
		toggleHoverScale(false);
	}

	public void OnPointerUp(PointerEventData eventData) 
	{
		// We only consider button left presses.
		if (eventData.button == PointerEventData.InputButton.Left) 
			togglePressScale(false);
	}

	public void OnPointerDown(PointerEventData eventData) 
	{
		// We only consider button left presses.
		if (eventData.button == PointerEventData.InputButton.Left) 
			togglePressScale(true);
	}

	/// Toggles highlighted (hover) scale.
	/// <param name="isMouseOverButton">Determines whether the mouse is over the button right now or not.</param>
	private void toggleHoverScale(bool isMouseOverButton) 
	{
		if (!enabled)
			return;
		if (!mStarted) Start();

		// While any ButtonScale is held down, hover changes only record the highlight state, so a
		// press on another button is not interrupted by a hover tween.
		if (!isPressingSomething) 
			tweenTarget.DOScale( 
				isMouseOverButton ? Vector3.Scale(mScale, hover) : mScale, duration );
		isHighlighted = isMouseOverButton;
	}

	/// Toggles pressed (button down) scale.
	/// <param name="isButtonDown">Determines whether the button is pressed or not.</param>
	private void togglePressScale(bool isButtonDown) 
	{
		if (!enabled)
			return;
		if (!mStarted) Start();

		// On release, returns to the hover scale if the pointer is still over this button,
		// otherwise to the base scale.
		tweenTarget.DOScale( 
			isButtonDown ? Vector3.Scale(mScale, pressed) :
			isHighlighted ? Vector3.Scale(mScale, hover) : mScale, 
			duration );
		// Static flag shared by every ButtonScale instance.
		isPressingSomething = isButtonDown;
	}
}
