/*
 * Chooses the first scene after a 1 s delay. The JP edition goes straight to its own splash;
 * otherwise the saved profile is loaded and decides between Splash and language setup. Pressing A
 * at any time jumps to language setup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AppStartup : MonoBehaviour
{
	private void Start()
	{
		base.StartCoroutine(this.LateStartup());
		Screen.fullScreen = true;
	}

	private void OnGUI()
	{
		if (Event.current.isKey && Event.current.keyCode == KeyCode.A)
		{
			SceneManager.LoadScene("Setup Language");
		}
	}

	/// <summary>
	/// Waits 1 s, then opens Splash if the saved profile finished setup, otherwise language setup.
	/// </summary>
	private IEnumerator LateStartup()
	{
		yield return new WaitForSeconds(1f);
		if (AppMode.isZalnoRixVersion)
		{
			SceneManager.LoadScene("JP Splash");
		}
		else
		{
			// Must run before loadedProfileData is read below.
			this.profileHandler.LoadData();
			if (ProfileHandler.loadedProfileData.isProfileCreated)
			{
				SceneManager.LoadScene("Splash");
				Debug.Log("Loading Splash!!");
			}
			else
			{
				SceneManager.LoadScene("Setup Language");
				Debug.Log("Here");
			}
		}
		yield break;
	}

	[SerializeField]
	private ProfileHandler profileHandler;
}
