/*
 * Runs a small xylophone panel. Update maps the keyboard keys q to i onto eight note sounds and
 * key visuals, and pointer events on the keys call the two public play methods. HintScroller
 * rotates three localized tips and reads the internet check's flag to decide whether to show the
 * second tip and pulse the fullscreen button.
 */
using DG.Tweening;
using TMPro;
using CGTespy.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class XyloJammerController : MonoBehaviour
{
	[SerializeField] public AudioSource AudioSource;
	[SerializeField] private InternetConnectionCheck InternetConnectionCheck;
	[SerializeField] private AudioClip[] NoteSounds;
	[SerializeField] private GameObject[] Keys;
	[SerializeField] private GameObject fullscreenButton;
	[SerializeField] private GameObject hint;
	[SerializeField] private Text hintText;
	[SerializeField] private RectTransform dialogBase;
	[SerializeField] private Button buttonMoveWindow;
	/// <summary>
	/// Placeholder entries, one for each tip; Start fills all three before HintScroller first reads
	/// them.
	/// </summary>
	private string[] hintList = { "", "", "" };
	private int hintCounter;
	private bool windowDefaultPosition = true;

	private void Start()
	{
		StartCoroutine(InternetConnectionCheck.CheckInternetAccess());

		this.fullscreenButton.GetComponent<Button>().onClick.AddListener(delegate
		{
			Application.OpenURL("http://apps-tests.example/xylojammer/");
		});

		hintList[0] = Language.Get("xylo-jammer-tip1");
		hintList[1] = Language.Get("xylo-jammer-tip2");
		hintList[2] = Language.Get("xylo-jammer-tip3");

		StartCoroutine(HintScroller());

		SoundProfileController.CheckSoundProfileState();

		buttonMoveWindow.onClick.AddListener(delegate
		{
			// A half turn on each click points the arrow the other way, so two clicks bring it
			// back to where it began.
			buttonMoveWindow.GetComponent<RectTransform>().Rotate(0f, 0f, 180f);
			if (windowDefaultPosition)
			{
				// When anchored to the bottom, the panel sits 435 units up; the other branch
				// re-centres it. Only y changes, so the horizontal position is kept.
				RectTransformPresetApplyUtils.ApplyAnchorPreset(dialogBase, TextAnchor.LowerCenter, false, false);
				dialogBase.anchoredPosition = new Vector2(dialogBase.anchoredPosition.x, 435);
			}
			else
			{
				RectTransformPresetApplyUtils.ApplyAnchorPreset(dialogBase, TextAnchor.MiddleCenter, false, false);
				dialogBase.anchoredPosition = new Vector2(dialogBase.anchoredPosition.x, 0);
			}

			windowDefaultPosition = !windowDefaultPosition;
		});
	}

	private void Update()
	{
		// Key q uses index 0 and i uses index 7, so NoteSounds and Keys each need at least eight
		// entries. Each key is checked on its own, so several notes can play in one frame.
		if (Input.GetKeyDown("q"))
		{
			AudioSource.PlayOneShot(NoteSounds[0]);
			AnimateKey(Keys[0]);
		}
		if (Input.GetKeyDown("w"))
		{
			AudioSource.PlayOneShot(NoteSounds[1]);
			AnimateKey(Keys[1]);
		}
		if (Input.GetKeyDown("e"))
		{
			AudioSource.PlayOneShot(NoteSounds[2]);
			AnimateKey(Keys[2]);
		}
		if (Input.GetKeyDown("r"))
		{
			AudioSource.PlayOneShot(NoteSounds[3]);
			AnimateKey(Keys[3]);
		}
		if (Input.GetKeyDown("t"))
		{
			AudioSource.PlayOneShot(NoteSounds[4]);
			AnimateKey(Keys[4]);
		}
		if (Input.GetKeyDown("y"))
		{
			AudioSource.PlayOneShot(NoteSounds[5]);
			AnimateKey(Keys[5]);
		}
		if (Input.GetKeyDown("u"))
		{
			AudioSource.PlayOneShot(NoteSounds[6]);
			AnimateKey(Keys[6]);
		}
		if (Input.GetKeyDown("i"))
		{
			AudioSource.PlayOneShot(NoteSounds[7]);
			AnimateKey(Keys[7]);
		}
	}

    // Plays the assigned sound when a key is clicked
    public void PlayKeySoundOnClickEvent(AudioClip KeyToPlay)
    {
        AudioSource.PlayOneShot(KeyToPlay);
    }

    // Plays the assigned sound when a key is hovered over while the mouse button is held down (note: this means the sound is not played repeatedly)
    public void PlayKeySoundOnOverEvent(AudioClip KeyToPlay)
    {
        if (Input.GetMouseButton(0))
        {
            AudioSource.PlayOneShot(KeyToPlay);
        }
    }

    // Animation for a key when activated
    private void AnimateKey(GameObject keyToAnimate)
    {
        // The negative punch briefly shrinks the key by 0.03 over 0.2 seconds, and the tween then
        // returns it to its starting scale.
        keyToAnimate.transform.DOPunchScale(new Vector2(-0.03f, -0.03f), 0.2f);
	}

	private IEnumerator HintScroller()
	{
		// There is no yield after the hint is hidden, so the next pass shows it again in the same
		// frame.
		while (base.gameObject.activeSelf)
		{
			hint.SetActive(true);
			hintText.text = this.hintList[hintCounter];
			if (hintCounter == 1 && InternetConnectionCheck.isInternetAvailable)
			{
				fullscreenButton.transform.DOPunchScale(new Vector2(-0.3f, -0.3f), 4f, 5, 2f);
			}
			yield return new WaitForSeconds(5f);

			if (hintCounter < hintList.Length - 1)
			{
				hintCounter++;
			}
			else
			{
				hintCounter = 0;
			}

			// When offline the index runs 0, 2, 0, so the second tip is skipped; when online it
			// runs 0, 1, 2.
			if (hintCounter == 1 & !InternetConnectionCheck.isInternetAvailable)
			{
				hintCounter = 2;
			}

			hint.SetActive(false);
		}
	}
}
