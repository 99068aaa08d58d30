/*
 * Before the first scene loads, Unity calls the static hook below, which initializes DOTween and
 * instantiates three prefabs from Resources. The event system and application objects are kept
 * across scene loads, and the scene transitioner is parented under the application object so that
 * it persists along with it. Each instance is renamed to drop the "(Clone)" suffix that
 * Instantiate adds.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads [Event System], [Application] and Scene Transitioner prefabs to the scene once on start
/// </summary>
public class ApplicationInitializer
{
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void OnBeforeSceneLoadRuntimeMethod()
    {
        DOTween.Init();
        var eventSystemPrefab = Resources.Load<GameObject>("Prefabs/[Event System]");
        var eventSystemInstance = MonoBehaviour.Instantiate(eventSystemPrefab);
        eventSystemInstance.name = "[Event System]";
        MonoBehaviour.DontDestroyOnLoad(eventSystemInstance);

        var applicationPrefab = Resources.Load<GameObject>("Prefabs/[Application]");
        var applicationInstance = MonoBehaviour.Instantiate(applicationPrefab);
        applicationInstance.name = "[Application]";
        MonoBehaviour.DontDestroyOnLoad(applicationInstance);

        var sceneTransitioner = Resources.Load<GameObject>("Prefabs/Scene Transitioner");
        var sceneTransitionerInstance = MonoBehaviour.Instantiate(sceneTransitioner);
        sceneTransitionerInstance.name = "Scene Transitioner";
        sceneTransitionerInstance.transform.SetParent(applicationInstance.transform, false);
    }
}
