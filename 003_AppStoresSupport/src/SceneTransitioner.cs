/*
 * Fades a full-screen image to opaque, loads a scene, then fades the image back out, all through
 * static entry points on the most recently awoken instance. A load can be direct by name, or split
 * in two: StartLoadLevelAsync begins loading with activation held back, and CompleteLoadLevelAsync
 * later runs the same fade and lets that pending load activate. Completing the fade-out tween
 * starts a coroutine that waits for the load. Killing the fade-in tween hides the object again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class SceneTransitioner : MonoBehaviour
{
    private static SceneTransitioner instance = null;

    public Image Background;

    Sequence fadeOutScene;
    Sequence fadeInScene;

    IEnumerator loadLevelRoutine;

    AsyncOperation asyncLoadLevelOperation;

    /// <summary>
    /// The image starts transparent and the object inactive; loadLevel activates it before fading.
    /// </summary>
    void Awake()
    {
        instance = this;
        var c = Background.color;
        c.a = 0;
        Background.color = c;
        gameObject.SetActive(false);
    }

    public static void LoadLevel(string sceneName, float fadeOutSceneDuration = 0.15f, float fadeInSceneDuration = 0.4f, bool asyncLoad = false)
    {
        instance.loadLevel(sceneName, fadeOutSceneDuration, fadeInSceneDuration);
    }

    public static void StartLoadLevelAsync(string sceneName)
    {
        instance.asyncLoadLevelOperation = SceneManager.LoadSceneAsync(sceneName);
        instance.asyncLoadLevelOperation.allowSceneActivation = false;
    }

    public static void CompleteLoadLevelAsync(float fadeOutSceneDuration = 0.15f, float fadeInSceneDuration = 0.4f)
    {
        instance.loadLevel(string.Empty, fadeOutSceneDuration, fadeInSceneDuration);
    }

    void loadLevel(string sceneName, float fadeOutSceneDuration, float fadeInSceneDuration)
    {
        SoundsPlayer.StopAllSounds();
        // Killing the previous tweens stops an earlier transition from starting its own load. The
        // fade-in's OnKill still runs and hides the object, which is why SetActive(true) comes
        // after these calls.
        fadeOutScene.Kill(false);
        fadeInScene.Kill(false);
        gameObject.SetActive(true);
        fadeOutScene = DOTween.Sequence().Append(Background.DOFade(1, fadeOutSceneDuration)).OnComplete(() => { StartCoroutine(fadeInSceneRoutine(sceneName, fadeInSceneDuration)); });
    }

    IEnumerator fadeInSceneRoutine(string sceneName, float fadeInSceneDuration)
    {
        var seq = DOTween.Sequence().AppendInterval(0.2f);
        if (asyncLoadLevelOperation != null)
        {
            asyncLoadLevelOperation.allowSceneActivation = true;
            yield return asyncLoadLevelOperation;
            asyncLoadLevelOperation = null;
        }
        else
        {
            yield return SceneManager.LoadSceneAsync(sceneName);
        }
        seq.Kill();
        // Letting raycasts pass during the fade-in lets the new scene's UI take input at once; the
        // kill callback restores blocking for the next transition.
        Background.raycastTarget = false;
        yield return null;
        fadeInScene = DOTween.Sequence().Append(Background.DOFade(0, fadeInSceneDuration)).OnKill(() =>
        {
            Background.raycastTarget = true;
            gameObject.SetActive(false);
        });
    }
}
