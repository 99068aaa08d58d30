using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads [Event System], [Application] and Scene Transitioner prefabs to the scene once on start
/// </summary>
public class ApplicationInitializer
{
    /// <summary>
    /// Runs once before the first scene loads, so these objects exist before the scene's own
    /// objects start.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void OnBeforeSceneLoadRuntimeMethod()
    {
        DOTween.Init();
        var eventSystemPrefab = Resources.Load<GameObject>("Prefabs/[Event System]");
        var instance = MonoBehaviour.Instantiate(eventSystemPrefab);
        instance.name = "[Event System]";
        MonoBehaviour.DontDestroyOnLoad(instance);

        var applicationPrefab = Resources.Load<GameObject>("Prefabs/[Application]");
        var instance2 = MonoBehaviour.Instantiate(applicationPrefab);
        instance2.name = "[Application]";
        MonoBehaviour.DontDestroyOnLoad(instance2);

        var sceneTransitioner = Resources.Load<GameObject>("Prefabs/Scene Transitioner");
        var instance4 = MonoBehaviour.Instantiate(sceneTransitioner);
        instance4.name = "Scene Transitioner";
        // It has no DontDestroyOnLoad call of its own; it survives scene loads only through its
        // [Application] parent.
        instance4.transform.SetParent(instance2.transform, false);
    }
}
