/*
 * Fades the scene in from a white overlay, waits two seconds, then leaves for the main scene or
 * for name and role setup, depending on the shared static profile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlternativeSplashScreen : MonoBehaviour
{

    [SerializeField] private SceneTransitions SceneTransitions;
    [SerializeField] private GameObject whiteOverlay;
    [SerializeField] private ProfileHandler profileHandler;

    private void Start()
    {
        SceneTransitions.EnterScene(whiteOverlay, false);
        StartCoroutine(CallNextScene());
    }

    private IEnumerator CallNextScene()
    {
        // WaitForSeconds counts scaled game time, so this two-second hold is the whole splash
        // length.
        yield return new WaitForSeconds(2f);

        // A profile that is not loaded, or whose setup was never finished, sends the user to setup
        // instead.
        if (ProfileHandler.loadedProfileData != null && ProfileHandler.loadedProfileData.isProfileCreated)
        {
            SceneTransitions.ExitSceneTo(false, null, whiteOverlay, "WorldOfMusic");
        }
        else
        {
            SceneTransitions.ExitSceneTo(false, null, whiteOverlay, "Setup Name Role");
        }
    }
}
