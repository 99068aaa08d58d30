using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using CGTespy.UI;

/// <summary>
/// Slides a message balloon between a hidden and a shown anchor and, outside the educator tour,
/// auto-dismisses it after 10 seconds.
/// </summary>
public class NotificationBalloonsController : MonoBehaviour
{
	[SerializeField] private EducatorTour educatorTour;
	[SerializeField] private RectTransform notificationPositionOriginal;
	[SerializeField] private RectTransform notificationsPositionReference;
	[SerializeField] private AudioClip soundMessageOpen;
	[SerializeField] private AudioSource audioSource;
	[SerializeField] private Button confirmButton;
	[SerializeField] public TextMeshProUGUI messageText;
	private Vector2 positionOriginal;
	private Vector2 positionToMove;
	private string defaultNotificationMessage;
	public bool isShowingNotification = false;

	private void Start()
	{
		// World positions are read once at start, so moving the anchors later has no effect on the
		// slide.
		positionOriginal = notificationPositionOriginal.position;
		positionToMove = notificationsPositionReference.position;
		// Kept disabled until the slide-in finishes, so a click cannot fire mid-animation.
		confirmButton.enabled = false;

		// If the confirm button is clicked, the notification closes
		confirmButton.onClick.AddListener(delegate
		{
			// If the tour is either not running or disabled, the notification closes
			if (!educatorTour.isTourLive || !educatorTour.isActiveAndEnabled)
			{
				HideNotification();

				StopCoroutine(HideAfterTime());
			}
			// Otherwise, the tour triggers the next event
			else
			{
				educatorTour.GoToNextPart();
			}
		});

		// At app launch, if the app mode is Student Edition or tour has already been seen, display the default message
		if(ProfileHandler.loadedProfileData.userType == "Student" || ProfileHandler.loadedProfileData.educatorSeenTour)
		{
			// The message field is still unset here, so ShowNotification gets null and loads the
			// default localized text itself.
			ShowNotification(defaultNotificationMessage);
		}
	}

	// Displays the notification
	public void ShowNotification(string message)
	{
		// Stops any pending auto-hide from an earlier message so a new message gets its full 10
		// seconds.
		StopAllCoroutines();

		// Add the line breaks in the JSON into actual line breaks in the message
		defaultNotificationMessage = Language.Get("default-notification1");
		defaultNotificationMessage = defaultNotificationMessage.Replace("<br>", "\n");

		// The notification is moved to the first position among its siblings
		gameObject.transform.SetAsFirstSibling();

        // An optional custom message can be specified, which will override the default message
        if (message != null)
        {
            messageText.text = message;
        }
        else
        {
            messageText.text = defaultNotificationMessage;
        }
      
        // The notification sound will play if sound effects are enabled in the User's Options
        if (ProfileHandler.loadedProfileData.soundEffects)
        {
            audioSource.clip = soundMessageOpen;
            audioSource.Play();
        }
        else
        {
            audioSource.clip = null;
        }

        // Move the notification into view, and make the confirm button interactable once the notification is fully visible
        Sequence sequence = DOTween.Sequence();
        sequence.Append(gameObject.transform.DOMove(positionToMove, 0.5f));
        sequence.OnComplete(delegate
        {
            confirmButton.enabled = true;
        });

        // The notification will dismiss after 10 seconds elapses unless the educator tour interferes with it
        if (!educatorTour.isTourLive || !educatorTour.isActiveAndEnabled)
        {
            StartCoroutine(HideAfterTime());
        }
	}

	// Closes the notification after 10s have passed
	public IEnumerator HideAfterTime()
	{
		yield return new WaitForSeconds(10f);
		this.HideNotification();
	}

	// Hides the notification by closing it into its default state
	public void HideNotification()
	{
		// The object is only deactivated once the slide-out completes; the button is disabled at
		// the same point.
		Sequence sequence = DOTween.Sequence();
		sequence.Append(gameObject.transform.DOMove(positionOriginal, 0.5f));
		sequence.OnComplete(delegate
		{
			confirmButton.enabled = false;
			gameObject.SetActive(false);
		});
	}
}
