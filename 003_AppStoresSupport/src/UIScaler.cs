/*
 * Sets the CanvasScaler on this object to a square reference resolution that depends on the screen
 * aspect ratio, once in Awake and again on each ScreenSizeChangeEvent. At or below the lower ratio
 * it uses the first resolution. Above the upper ratio it divides down to the second. In between,
 * the divisor is interpolated.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScaler : MonoBehaviour {
	private CanvasScaler canvasScaler;

	private float referenceResolution;
	private float aspectRatioScaleFactor;
	private float normalizationValueForLerp;

	[SerializeField]
	private Vector2 resolutionOfFirstAndLastAspectRatioSupported = new Vector2(1920f, 1400f);

	[SerializeField]
	private Vector2 aspectRatiosToScaleBetween = new Vector2(1f, 2.5f);

	private void Awake() {
		canvasScaler = GetComponent<CanvasScaler>();

		// Without a CanvasScaler, Awake stops before subscribing, and OnDestroy checks the same
		// field so it skips unsubscribing.
		if (canvasScaler == null) {
			Debug.LogError("Canvas Scaler doesn't exist in Canvas Object.");
			return;
		}

		referenceResolution = resolutionOfFirstAndLastAspectRatioSupported.x;
		// The defaults give 1920 / 1400 ≈ 1.371, the divisor that turns 1920 into 1400.
		aspectRatioScaleFactor = referenceResolution / resolutionOfFirstAndLastAspectRatioSupported.y;
		normalizationValueForLerp = aspectRatiosToScaleBetween.y - aspectRatiosToScaleBetween.x;

		// Applies the current screen before any event arrives.
		onScreenSizeChangeEvent(new ScreenSizeChangeEvent { AspectRatio = (float)Screen.width / Screen.height });

		Events.AddListener<ScreenSizeChangeEvent>(onScreenSizeChangeEvent);
	}

	private void OnDestroy() {
		if (canvasScaler == null) {
			return;
		}

		Events.RemoveListener<ScreenSizeChangeEvent>(onScreenSizeChangeEvent);
	}

	private void onScreenSizeChangeEvent(ScreenSizeChangeEvent e) {
		if (e.AspectRatio <= aspectRatiosToScaleBetween.x) {
			canvasScaler.referenceResolution = new Vector2(referenceResolution, referenceResolution);
		} else if (e.AspectRatio > aspectRatiosToScaleBetween.x && e.AspectRatio < aspectRatiosToScaleBetween.y) {
			// Ratio 1.75 with the defaults gives t = 0.75 / 1.5 = 0.5 and a divisor of about
			// 1.186, so about 1619 by 1619.
			float lerpValueBetweenOneAndAspectScaleFactor = Mathf.Lerp(1, aspectRatioScaleFactor, (e.AspectRatio - aspectRatiosToScaleBetween.x) / normalizationValueForLerp);
			canvasScaler.referenceResolution = new Vector2(referenceResolution, referenceResolution) / lerpValueBetweenOneAndAspectScaleFactor;
		} else {
			canvasScaler.referenceResolution = new Vector2(referenceResolution, referenceResolution) / aspectRatioScaleFactor;
		}
	}
}
