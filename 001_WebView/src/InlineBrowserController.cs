/*
 * Shows the lesson page for one of four levels in an embedded web view and opens page popups as
 * extra views stacked above it. Start picks the URL and icon from lessonsLevel, creates the main
 * view, and defers loading and popup wiring until the view is initialized. The home, back and
 * fullscreen buttons act on a popup if one exists, else on the main view. CheckGoBack keeps the
 * back button in step with the current view's history, one second after each relevant change.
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


public class InlineBrowserController : MonoBehaviour
{
	[SerializeField] GameObject _canvas;
	[SerializeField] GameObject webBrowserParent;
	[SerializeField] Button urlBackButton;
	[SerializeField] Button homeButton;
	[SerializeField] Button fullscreenButton;
	[SerializeField] TextMeshProUGUI levelTitle;
	[SerializeField] Image levelIcon;
	[SerializeField] Sprite iconLevel1;
	[SerializeField] Sprite iconLevel2;
	[SerializeField] Sprite iconLevel3;
	[SerializeField] Sprite iconLevel4;

	[SerializeField] Image loadingImage;
	[SerializeField] GameObject loadingText;
	
	
	[SerializeField] GameObject labels;

	GameObject webViewPopupGameObject;
    CanvasWebViewPrefab _focusedPrefab;

	private string initialUrl;

	private string urlLevel1 = "https://www.lessons.example/wom-slide-mission-sailor-ENG";
	private string urlLevel2 = "https://www.lessons.example/wom-slide-mission-explorer-ENG";
	private string urlLevel3 = "https://www.lessons.example/wom-slide-mission-talent-ENG";
	private string urlLevel4 = "https://www.lessons.example/wom-slide-mission-risingstar-ENG";
	
	/// <summary>
	/// Read only once, in Start, so it has to be set before Start runs, as
	/// InlineBrowserDialog.Create does.
	/// </summary>
	public int lessonsLevel = 1;
    CanvasWebViewPrefab mainWebViewPrefab;
    CanvasWebViewPrefab popupPrefab;

	void Update() {
        if (loadingImage.gameObject.activeSelf)
			loadingImage.transform.Rotate(new Vector3(0,0,-150 * Time.deltaTime));
	}


	void Awake() {
    }

	void Start() {
        
		StartCoroutine(HideLabels());

		// Values outside 1 to 4 match no case, leaving initialUrl null and levelIcon as it was in
		// the scene.
		switch (lessonsLevel) {
			case 1:
				initialUrl = urlLevel1;
				levelIcon.sprite = iconLevel1;
				break;
			case 2:
				initialUrl = urlLevel2;
				levelIcon.sprite = iconLevel2;
				break;
			case 3:
				initialUrl = urlLevel3;
				levelIcon.sprite = iconLevel3;
				break;
			case 4:
				initialUrl = urlLevel4;
				levelIcon.sprite = iconLevel4;
				break;
		}

		mainWebViewPrefab = CanvasWebViewPrefab.Instantiate();
        mainWebViewPrefab.transform.SetParent(webBrowserParent.transform, false);
        var rectTransform = mainWebViewPrefab.transform as RectTransform;
        rectTransform.anchoredPosition3D = Vector3.zero;
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;
        mainWebViewPrefab.transform.localScale = Vector3.one;
        mainWebViewPrefab.RemoteDebuggingEnabled = true;

		_focusedPrefab = mainWebViewPrefab;

		mainWebViewPrefab.Initialized += (s, e) => {
			
			// Any of the four lesson start pages skips the check. Any other address schedules one,
			// e.g. following a link inside the level 2 page checks whether the view can now go
			// back.
			mainWebViewPrefab.WebView.UrlChanged += (a, b) => {
				if (mainWebViewPrefab.WebView.Url != urlLevel1 && mainWebViewPrefab.WebView.Url != urlLevel2 && mainWebViewPrefab.WebView.Url != urlLevel3 && mainWebViewPrefab.WebView.Url != urlLevel4 )
				StartCoroutine(CheckGoBack(mainWebViewPrefab));
			};

			loadingImage.gameObject.SetActive(true);
			loadingText.SetActive(true);
			HideLoadingImage(mainWebViewPrefab);

			var webViewWithPopups = mainWebViewPrefab.WebView as IWithPopups;
			if (webViewWithPopups == null)
			{
				mainWebViewPrefab.WebView.LoadHtml("<html><body>Not supported.</body></html>");
				return;
			}
			mainWebViewPrefab.WebView.LoadUrl(initialUrl);
			webViewWithPopups.SetPopupMode(PopupMode.LoadInNewWebView);
			
			webViewWithPopups.PopupRequested += (webView, eventArgs) => {
				// The main view returns to its start page as the popup opens, so closing the popup
				// shows it again.
				mainWebViewPrefab.WebView.LoadUrl(initialUrl);
				popupPrefab = CanvasWebViewPrefab.Instantiate(eventArgs.WebView);
				var popup = popupPrefab;
				this._focusedPrefab = popupPrefab;
				popupPrefab.transform.SetParent(webBrowserParent.transform, false);
				// The home and back buttons look up popups by this name with GameObject.Find.
				popupPrefab.name = "WebViewPopup";
                var popupRectTransform = popupPrefab.transform as RectTransform;
                popupRectTransform.anchoredPosition3D = Vector3.zero;
                popupRectTransform.offsetMin = Vector2.zero;
                popupRectTransform.offsetMax = Vector2.zero;
                popupPrefab.transform.localScale = Vector3.one;
				Vector3 position = popupPrefab.transform.localPosition;
                position.z = 0.1f;
                popupPrefab.transform.localPosition = position;

				popupPrefab.Initialized += (sender, initializedEventArgs) => {

					// A new popup has no history yet, so back starts disabled until one of its own
					// URL checks enables it.
					urlBackButton.interactable = false;
					loadingImage.gameObject.SetActive(true);
					loadingText.SetActive(true);
					HideLoadingImage(popup);

					// Each popup's handlers act on that popup, not on a newer one.
					popup.WebView.CloseRequested += (popupWebView, closeEventArgs) => {
						// Focus back on Main Webview if you close the popup.
						this._focusedPrefab = mainWebViewPrefab;
						popup.Destroy();
					};

					// Each popup navigation rechecks back availability against that popup's own
					// history.
					popup.WebView.UrlChanged += (a, b) => {
						StartCoroutine(CheckGoBack(popup));
					};
				};
			};
		};


		// GameObject.Find returns at most one object, so with several popups open one press
		// removes only one. The main view then reloads initialUrl and back is disabled.
		homeButton.onClick.AddListener(() => {
			webViewPopupGameObject = GameObject.Find("WebViewPopup");
			if (webViewPopupGameObject && webViewPopupGameObject.activeSelf) {
				Destroy(webViewPopupGameObject, 0);
			}
			mainWebViewPrefab.WebView.LoadUrl(initialUrl);
			urlBackButton.interactable = false;

		});

		// Back button should navigate back if possible
		urlBackButton.onClick.AddListener(() => {
			// Back goes to popupPrefab, the newest popup, whenever an active object named
			// WebViewPopup is found. A found but inactive one makes the press do nothing; the main
			// view goes back only when none is found.
			webViewPopupGameObject = GameObject.Find("WebViewPopup");
			if (webViewPopupGameObject) {
				if (webViewPopupGameObject.activeSelf) {
					popupPrefab.WebView.GoBack();
				}
			} else {
				mainWebViewPrefab.WebView.GoBack();
			}
		});

		fullscreenButton.onClick.AddListener(() => {
			// Pressing fullscreen if we are on the popup window
			if(!popupPrefab) {
				Application.OpenURL(initialUrl);
			} else {
				Application.OpenURL(popupPrefab.WebView.Url);	
			}
		});

		SoundProfileController.CheckSoundProfileState();
		// Sets the back button's starting state about one second after Start.
		StartCoroutine(CheckGoBack(mainWebViewPrefab));
	}

/// <summary>
/// Waits one second, then asks the web view on the main thread whether it can go back and copies
/// the answer into urlBackButton.interactable. Several checks can overlap, and the last one to
/// finish sets the button.
/// </summary>
IEnumerator CheckGoBack(CanvasWebViewPrefab webviewPrefab) {
    yield return new WaitForSeconds(1.0f);
    Debug.Log("Checking back button-- " + webviewPrefab.name);
    Dispatcher.RunOnMainThread(async () => {        
        if (await webviewPrefab.WebView.CanGoBack()) {
            urlBackButton.interactable = true;
        } else { 
            urlBackButton.interactable = false;
        } 
    });
    yield return null;
}
	
	void AddAlternativeButtonsCode(CanvasWebViewPrefab webViewPrefab) {
	}

	/// <summary>
	/// Subscribes once per view; every finished load in that view hides the spinner and text.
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

    IEnumerator HideLabels()
    {
        yield return new WaitForSeconds(2.5f);
		labels.SetActive(false);
    }
}
