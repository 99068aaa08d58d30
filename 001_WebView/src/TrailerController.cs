/*
 * Opens the trailer video dialog on start. Both its plain callback and its float callback call
 * LoadWorldOfMusic, which only logs a message.
 */
using UnityEngine;

public class TrailerController : MonoBehaviour
{
	private void Start()
	{
		VideoDialog.Create(
			Video.Trailer,
			true, true,
			Language.Get("skip-video"),
			Language.Get("skip-video"),
			delegate {
				LoadWorldOfMusic();
			},
			delegate (float _) {
				LoadWorldOfMusic();
			},
			true, false);
	}

	private void LoadWorldOfMusic()
	{
		Debug.Log("Loading World of Music...");
	}
}
