/*
 * Runs the sound profile check once, when this object starts.
 */
using UnityEngine;

public class CheckSoundState : MonoBehaviour
{
	void Start() {
		SoundProfileController.CheckSoundProfileState();
	}
}
