/*
 * Makes the back button leave this scene for SceneSave.lastLoadedScene through SceneTransitions
 * with a white overlay, and does nothing if none is recorded.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackButtonController : MonoBehaviour
{
    [SerializeField] private SceneTransitions SceneTransitions;
    [SerializeField] private GameObject whiteOverlay;
    [SerializeField] private Button backButton;

    void Start()
    {
        backButton.onClick.AddListener((() =>
        {
            if(SceneSave.lastLoadedScene != null)
                SceneTransitions.ExitSceneTo(false, null, whiteOverlay, SceneSave.lastLoadedScene);
        }));
    }
}
