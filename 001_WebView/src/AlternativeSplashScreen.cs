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
        yield return new WaitForSeconds(2f);

        // A null profile means no profile file existed when loading ran, so the user is sent to
        // setup instead.
        if (ProfileHandler.loadedProfileData != null)
        {
            SceneTransitions.ExitSceneTo(false, null, whiteOverlay, "WorldOfMusic");
        }
        else
        {
            SceneTransitions.ExitSceneTo(false, null, whiteOverlay, "Setup Name");
        }
    }
}
