/*
 * Runs the ship's destruction and leaves the scene. It shows the broken screen, stops the alarm
 * audio, spins and shrinks the planet and background when movement effects are on, and hides the
 * main UI groups. 2.5 s later it transitions to the Crash Shutdown scene while exitSound plays.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class ExplodeShip : MonoBehaviour
{
	private void Awake()
	{
		// The exit sound's object is kept across scene loads so it can keep playing after Crash
		// Shutdown replaces this scene.
		UnityEngine.Object.DontDestroyOnLoad(this.exitSound.gameObject);
	}

	public IEnumerator ExplodeProcedure()
	{
		this.screenBroken.SetActive(true);
		this.audioSource.Stop();
		if (ProfileHandler.loadedProfileData.behaviourControllerSound)
		{
			this.screenBroken.GetComponent<AudioSource>().Play();
		}
		if (ProfileHandler.loadedProfileData.behaviourControllerMovement)
		{
			this.planetWom.speed = 2f;
			this.planetWom.intervalToMove = 0.002f;
			this.planetWom.horizontalMove = true;
			this.ZoomIn();
			base.StartCoroutine(this.RotateCamera());
		}
		else
		{
			this.screenBroken.GetComponent<ObjectOrbiting>().enabled = false;
		}
		this.appsParent.SetActive(false);
		this.buttonLinksParent.SetActive(false);
		this.sidebar.SetActive(false);
		this.notifications.SetActive(false);
		this.stars.SetActive(false);
		yield return new WaitForSeconds(2.5f);
		this.sceneTransitions.ExitSceneTo(false, null, this.blackOverlay, "Crash Shutdown");
		this.exitSound.Play();
		yield break;
	}

	private IEnumerator RotateCamera()
	{
		for (;;)
		{
			// Both objects turn 200 degrees per second about their local Z axis, scaled by frame
			// time. The loop has no exit and ends only with this component.
			this.planetWom.transform.Rotate(0f, 0f, 200f * Time.deltaTime, Space.Self);
			this.background.transform.Rotate(0f, 0f, 200f * Time.deltaTime, Space.Self);
			yield return null;
		}
	}

	private void ZoomIn()
	{
		// The 6 s scale tweens run longer than the 2.5 s before the scene exit starts.
		ShortcutExtensions.DOScale(this.planetWom.transform, 0.1f, 6f);
		ShortcutExtensions.DOScale(this.background.transform, 0.85f, 6f);
	}

	[SerializeField]
	private ObjectOrbiting planetWom;

	[SerializeField]
	private AudioSource audioSource;

	[SerializeField]
	private AudioClip soundAlarm;

	[SerializeField]
	private GameObject background;

	[SerializeField]
	private SceneTransitions sceneTransitions;

	[SerializeField]
	private GameObject appsParent;

	[SerializeField]
	private GameObject buttonLinksParent;

	[SerializeField]
	private GameObject sidebar;

	[SerializeField]
	private GameObject stars;

	[SerializeField]
	private GameObject notifications;

	[SerializeField]
	private GameObject blackOverlay;

	[SerializeField]
	private GameObject whiteOverlay;

	[SerializeField]
	private GameObject screenBroken;

	[SerializeField]
	private AudioSource exitSound;

	[SerializeField]
	private Camera uiCamera;
}
