/*
 * Sets the orthographic size of this object's camera from the screen aspect ratio, at Start and on
 * each ScreenSizeChangeEvent. Ratios at or below the reference ratio get a larger size, ratios
 * between the reference and the maximum are interpolated, and wider ones get the maximum size.
 * Awake adds the listener and OnDestroy removes it.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class SpriteScaler : MonoBehaviour {
	private Camera scaledCamera;

	[SerializeField]
	private CameraSize cameraReference = new CameraSize(1f, 540);

	[SerializeField]
	private CameraSize cameraMax = new CameraSize(1.5f, 400);

	private void Awake() {
		scaledCamera = GetComponent<Camera>();

		Events.AddListener<ScreenSizeChangeEvent>(onScreenSizeChangeEvent);
	}

	private void OnDestroy() {
		Events.RemoveListener<ScreenSizeChangeEvent>(onScreenSizeChangeEvent);
	}

	private void Start() {
		applyAspectRatio((float)Screen.width / Screen.height);
	}

	private void onScreenSizeChangeEvent(ScreenSizeChangeEvent e) {
		applyAspectRatio(e.AspectRatio);
	}

	private void applyAspectRatio(float aspectRatio) {
		if (aspectRatio <= cameraReference.AspectRatio) {
			// With the default reference (1, 540), ratio 0.5 gives 540 / 0.5 = 1080.
			scaledCamera.orthographicSize = cameraReference.Size / (aspectRatio / cameraReference.AspectRatio);
		} else if (aspectRatio > cameraReference.AspectRatio && aspectRatio < cameraMax.AspectRatio) {
			// Ratio 1.25 with the defaults gives (1.25 - 1) / (1.5 - 1) = 0.5, and Lerp(540, 400,
			// 0.5) is 470.
			float normalizedAspectRatio = (aspectRatio - cameraReference.AspectRatio) / (cameraMax.AspectRatio - cameraReference.AspectRatio);
			float sizeBetweenMinAndMax = Mathf.Lerp(cameraReference.Size, cameraMax.Size, normalizedAspectRatio);
			scaledCamera.orthographicSize = sizeBetweenMinAndMax;
		} else {
			scaledCamera.orthographicSize = cameraMax.Size;
		}
	}

	[System.Serializable]
	private struct CameraSize {
		public float AspectRatio;
		public float Size;

		public CameraSize(float aspectRatio, float size) {
			AspectRatio = aspectRatio;
			Size = size;
		}
	}
}
