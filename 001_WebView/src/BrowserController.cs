/*
 * Shows one web page in an in-app browser and opens page popups as extra web views stacked over
 * it. Start creates the main view inside webBrowserParent, but loading and popup wiring wait until
 * the view is initialized. A spinner and loading text appear at each start and hide when that view
 * reports a finished load; Update spins the spinner. The popupPrefab field holds the newest popup
 * and decides what the fullscreen button opens.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Vuplex.WebView;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Vuplex.WebView.Internal;


public class BrowserController : MonoBehaviour
{
	[SerializeField] GameObject _canvas;
	[SerializeField] GameObject webBrowserParent;
	[SerializeField] Button fullscreenButton;
	[SerializeField] TextMeshProUGUI levelTitle;

	[SerializeField] Image loadingImage;
	[SerializeField] GameObject loadingText;
	
	
	[SerializeField] GameObject labels;

	GameObject webViewPopupGameObject;
    CanvasWebViewPrefab _focusedPrefab;

	private string initialUrl = "https://docs.google.com/spreadsheets/d/12o3TrwCCG-aX-tDAhPPA3GnWfZSnKQ_zFZVQcrfLvDk/edit?usp=sharing";
	
	public int lessonsLevel = 1;
    CanvasWebViewPrefab mainWebViewPrefab;
    CanvasWebViewPrefab popupPrefab;

	/// <summary>
	/// Turns the spinner clockwise at 150 degrees per second; at 60 fps that is about 2.5 degrees
	/// per frame.
	/// </summary>
	void Update() {
        if (loadingImage.gameObject.activeSelf)
			loadingImage.transform.Rotate(new Vector3(0,0,-150 * Time.deltaTime));
	}


	void Awake() {
    }

	void Start() {
		StartCoroutine(HideLabels());

		mainWebViewPrefab = CanvasWebViewPrefab.Instantiate();
        mainWebViewPrefab.transform.SetParent(webBrowserParent.transform, false);
        // Zeroing both offsets sizes the view exactly to its anchors inside webBrowserParent, with
        // no margin.
        var rectTransform = mainWebViewPrefab.transform as RectTransform;
        rectTransform.anchoredPosition3D = Vector3.zero;
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;
        mainWebViewPrefab.transform.localScale = Vector3.one;
        mainWebViewPrefab.RemoteDebuggingEnabled = true;

		_focusedPrefab = mainWebViewPrefab;

		// WebView exists only once Initialized fires, so every load and popup subscription has to
		// happen inside this handler.
		mainWebViewPrefab.Initialized += (s, e) => {
			loadingImage.gameObject.SetActive(true);
			loadingText.SetActive(true);
			HideLoadingImage(mainWebViewPrefab);

			// A web view without IWithPopups gets a short notice instead of the start page and no
			// popup handling.
			var webViewWithPopups = mainWebViewPrefab.WebView as IWithPopups;
			if (webViewWithPopups == null)
			{
				mainWebViewPrefab.WebView.LoadHtml("<html><body>Not supported.</body></html>");
				return;
			}
			mainWebViewPrefab.WebView.LoadUrl(initialUrl);
			webViewWithPopups.SetPopupMode(PopupMode.LoadInNewWebView);
			
			webViewWithPopups.PopupRequested += (webView, eventArgs) => {
				// The main view goes back to initialUrl as the popup opens, so closing the popup
				// shows the start page again.
				mainWebViewPrefab.WebView.LoadUrl(initialUrl);
				popupPrefab = CanvasWebViewPrefab.Instantiate(eventArgs.WebView);
				var popup = popupPrefab;
				this._focusedPrefab = popupPrefab;
				popupPrefab.transform.SetParent(webBrowserParent.transform, false);
				popupPrefab.name = "WebViewPopup";
                var popupRectTransform = popupPrefab.transform as RectTransform;
                popupRectTransform.anchoredPosition3D = Vector3.zero;
                popupRectTransform.offsetMin = Vector2.zero;
                popupRectTransform.offsetMax = Vector2.zero;
                popupPrefab.transform.localScale = Vector3.one;
				// A local z of 0.1 moves the popup off the main view's plane.
				Vector3 position = popupPrefab.transform.localPosition;
                position.z = 0.1f;
                popupPrefab.transform.localPosition = position;

				popupPrefab.Initialized += (sender, initializedEventArgs) => {

					loadingImage.gameObject.SetActive(true);
					loadingText.SetActive(true);
						HideLoadingImage(popup);

					popup.WebView.UrlChanged += (a, b) => {
						AddAlternativeButtonsCode(popup);
					};

					// Each popup's handlers act on that popup, not on a newer one. Destroying the
					// latest popup leaves popupPrefab pointing at a destroyed object, which Unity's
					// bool check treats as false.
					popup.WebView.CloseRequested += (popupWebView, closeEventArgs) => {
						// Focus back on Main Webview if you close the popup.
						this._focusedPrefab = mainWebViewPrefab;
						popup.Destroy();
					};
					
				};
			};
		};


		// Opens the page in the system browser: the newest popup's current address while that
		// popup still exists, otherwise initialUrl.
		fullscreenButton.onClick.AddListener(() => {
			// Pressing fullscreen if we are on the popup window
			if(!popupPrefab) {
				Application.OpenURL(initialUrl);
			} else {
				Application.OpenURL(popupPrefab.WebView.Url);	
			}
		});

		SoundProfileController.CheckSoundProfileState();
	}
	
	void AddAlternativeButtonsCode(CanvasWebViewPrefab webViewPrefab) {
	}

	/// <summary>
	/// Subscribes once per view; every later load of that view that finishes hides the spinner and
	/// text again.
	/// </summary>
	async void HideLoadingImage(CanvasWebViewPrefab prefab) {
		await prefab.WaitUntilInitialized();
		prefab.WebView.LoadProgressChanged += async (sender, eventArgs) => {
			if (eventArgs.Type == ProgressChangeType.Finished) {
				loadingImage.gameObject.SetActive(false);
				loadingText.SetActive(false);
			}
		};
	}

    /// <summary>
    /// Hides the labels 2.5 seconds after Start, whatever the browser is doing.
    /// </summary>
    IEnumerator HideLabels()
    {
        yield return new WaitForSeconds(2.5f);
		labels.SetActive(false);
    }
}
