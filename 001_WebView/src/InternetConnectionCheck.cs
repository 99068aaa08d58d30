/*
 * Probes the network with one web request and stores the outcome in the static isInternetAvailable
 * flag. The outcome shows or hides a notice, the loading image and the fullscreen button, and
 * enables or disables the online lessons button; any unassigned object is skipped. The probe is a
 * coroutine, so a caller has to run it with StartCoroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;

public class InternetConnectionCheck : MonoBehaviour
{
    /// <summary>
    /// Static, so the result of the last finished probe is visible from any scene. It stays false
    /// until a probe succeeds.
    /// </summary>
    public static bool isInternetAvailable;

    [SerializeField] GameObject internetConnectionRequired;
    [SerializeField] GameObject videoPlayButton;
    [SerializeField] GameObject thumbnail;
    [SerializeField] GameObject thumbnailAlternative;
    [SerializeField] GameObject loadingImage;
    [SerializeField] GameObject fullscreenButton;
	[SerializeField] Button buttonOnlineLessons;

    public System.Collections.IEnumerator CheckInternetAccess()
    {
        using UnityWebRequest request = new UnityWebRequest("http://youtube.com");
        yield return request.SendWebRequest();

        // Only transport failures such as no connection count as offline. A reply with an HTTP
        // error status still sets isInternetAvailable to true.
        if (request.isNetworkError)
        {
            isInternetAvailable = false;
            if (internetConnectionRequired)
            {
                internetConnectionRequired.SetActive(true);
                internetConnectionRequired.SetActive(true);

                internetConnectionRequired.GetComponent<TextMeshProUGUI>().text = "Internet Connection Required to Watch the App Trailer!";
            }

            if (videoPlayButton)
            {
                videoPlayButton.SetActive(false);
            }

            if (loadingImage)
            {
               loadingImage.SetActive(false);
            }

            if (fullscreenButton)
            {
               fullscreenButton.SetActive(false);
            }

			if (buttonOnlineLessons) {
				buttonOnlineLessons.interactable = false;
			}
        }
        else
        {
            isInternetAvailable = true;

            if (internetConnectionRequired)
            {
                internetConnectionRequired.SetActive(false);
                internetConnectionRequired.GetComponent<TextMeshProUGUI>().text = "";
            }

            if (videoPlayButton)
            {
				videoPlayButton.SetActive(false);
            }

            if (loadingImage)
            {
                loadingImage.SetActive(true);
            }

            if (fullscreenButton)
            {
                fullscreenButton.SetActive(true);
            }

			if (buttonOnlineLessons) {
				buttonOnlineLessons.interactable = true;
			}

        }
		SoundProfileController.CheckSoundProfileState();
    }
}
