/*
 * Makes a TextMeshPro label behave as a link button. Pointer enter, exit, down and up recolor the
 * text from a stored original color, and a click or a submit opens the label's own text as a URL.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(TextMeshProUGUI))]
public class ButtonTextLink : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, ISubmitHandler {

	[SerializeField]
	TextMeshProUGUI text;
	[SerializeField]
	Color originalColor;

	private bool isPointerOver;
	private bool isPointerDown;

	void Reset () {
		OnValidate();
	}

	/// <summary>
	/// Runs in the editor, capturing the text component and its color so the serialized color
	/// matches the label.
	/// </summary>
	void OnValidate () {
		if (text == null) {
			text = GetComponent<TextMeshProUGUI>();
		}

		if (text != null) {
			originalColor = text.color;
		}
	}

	void Awake () {
		// Captured again at runtime, so the hover tints derive from the color the label starts
		// with.
		originalColor = text.color;
	}


	//---------------

	Color PointerOverColor {
		// Multiplying a Color scales all four channels, alpha included; for example, (0.5, 0.5,
		// 0.5, 1) becomes (0.6, 0.6, 0.6, 1.2).
		get { return originalColor * 1.2f; }
	}

	Color PointerDownColor {
		get { return originalColor * 1.15f; }
	}

	Color CurrentColor {
		get {
			{
				// A pressed pointer takes priority over hover; with neither, the original color
				// returns.
				if (isPointerDown) {
					return PointerDownColor;
				} else if (isPointerOver) {
					return PointerOverColor;
				} else {
					return originalColor;
				}
			}
		}
	}


	public void OnPointerEnter (PointerEventData eventData) {
		isPointerOver = true;
		text.color = CurrentColor;
	}

	public void OnPointerExit (PointerEventData eventData) {
		isPointerOver = false;
		text.color = CurrentColor;
	}

	public void OnPointerDown (PointerEventData eventData) {
		isPointerDown = true;
		text.color = CurrentColor;
	}

	public void OnPointerUp (PointerEventData eventData) {
		isPointerDown = false;
		text.color = CurrentColor;
	}

	public void OnPointerClick (PointerEventData eventData) {
		OnClick();
	}

	public void OnSubmit (BaseEventData eventData) {
		OnClick();
	}

	public void OnClick () {
		// The visible text is itself the URL, and empty text opens nothing.
		var url = text.text;
		if (!string.IsNullOrEmpty(url)) {
			Application.OpenURL(url);
		}
	}
}
