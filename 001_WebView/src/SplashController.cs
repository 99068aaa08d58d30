/*
 * Plays the intro sound, then runs two coroutines side by side. One fades and scales the logo in.
 * The other, after two seconds, reveals a blinking prompt and a full-screen button that leads to
 * the "WorldOfMusic" scene. The version label shows "v" followed by Application.version.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class SplashController : MonoBehaviour
{
	#region Unity Editor
	[SerializeField] private SceneTransitions sceneTransitions = null;

	[SerializeField] private GameObject whiteOverlay = null;
	[SerializeField] private Image imageBackground = null;
	[SerializeField] private Button screenButton = null;
	[SerializeField] private TextMeshProUGUI appVersion = null;
	[SerializeField] private TextMeshProUGUI pressAnywhereText = null;

	[SerializeField] private Image logoWom = null;

	//Sounds
	[SerializeField] private AudioSource soundIntro = null;


	#endregion

	/// <summary>
	/// Awake runs before Start, so the sound object is marked persistent before it begins playing.
	/// </summary>
	void Awake()
    {
        //Prevent the effect object gets destroyed between the scene changes
        DontDestroyOnLoad(soundIntro.gameObject);
    }

    private void Start() 
    {
	    
	    
		soundIntro.Play();
		StartCoroutine(BlinkClickAnywhereText());
		StartCoroutine(FadeInLogo());

		screenButton.onClick.AddListener(delegate
		{
			sceneTransitions.ExitSceneTo(false, null, whiteOverlay, "WorldOfMusic");
		});
		appVersion.text = "v" + Application.version;
	}

    IEnumerator FadeInLogo(){
		// Fade and scale both last 2 seconds, matching the wait below, so the punch plays after
		// the logo has settled.
		logoWom.DOFade(1f, 2);
		logoWom.gameObject.transform.DOScale(new Vector3(1f, 1f, 1f), 2f);
		yield return new WaitForSeconds(2f);
		logoWom.gameObject.transform.DOPunchScale(new Vector3(0.25f, 0.25f, 0.25f), 0.75f, 5, 0.6f);
    }

	IEnumerator BlinkClickAnywhereText()
	{
		yield return new WaitForSeconds(2);
		pressAnywhereText.gameObject.SetActive(true);
		screenButton.gameObject.SetActive(true);
		// Runs until the coroutine is stopped or the object destroyed; toggling every 0.25s gives
		// a 0.5s blink cycle.
		while (true)
		{
			pressAnywhereText.enabled = !pressAnywhereText.enabled;
			yield return new WaitForSeconds(0.25f);
		}
	}
}
