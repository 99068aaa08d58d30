/*
 * Plays DOTween fades on a full-screen overlay image when entering and leaving scenes. EnterScene
 * fades the overlay out and hides it. ExitSceneTo fades it in, optionally after shrinking and
 * tilting an anchoring area, and loads the next scene when its sequence completes. Both use
 * transitionDuration, which a long enter raises to 5 seconds and which goes back to 0.8 only when
 * that enter finishes.
 */
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine;
using DG.Tweening;

public class SceneTransitions : MonoBehaviour
{
    private float transitionDuration = 0.8f;
    

    public void EnterScene(GameObject overlayObject, bool longTransition)
    {
        if (longTransition)
        {
            transitionDuration = 5f;
        }

        if (overlayObject)
        {
            overlayObject.SetActive(true);
        }
        
        var sequence = DG.Tweening.DOTween.Sequence();

        // Fades only the alpha, from its current value to 0 over transitionDuration.
        DG.Tweening.Core.TweenerCore<Color, Color, DG.Tweening.Plugins.Options.ColorOptions> fadeTween = overlayObject.GetComponent<Image>().DOFade(0, transitionDuration);
        DG.Tweening.TweenSettingsExtensions.Append(sequence, fadeTween);
        

        DG.Tweening.TweenSettingsExtensions.OnComplete(sequence, () =>
        {
            overlayObject.SetActive(false);
            // Leaves the overlay white at zero alpha, so an exit fade toward alpha 1 after this
            // ends on white.
            overlayObject.GetComponent<Image>().color = new Color32(255, 255, 255, 0);
            transitionDuration = 0.8f;

        });

    }

    public void ExitSceneTo(bool closeAnchoringArea, GameObject anchoringArea, GameObject overlayObject, string nextScene)
    {
        Debug.Log("Transition to scene: " + nextScene);
        overlayObject.SetActive(true);
        if (closeAnchoringArea)
        {
            var sequence = DG.Tweening.DOTween.Sequence();
            DG.Tweening.Core.TweenerCore<Vector3, Vector3, DG.Tweening.Plugins.Options.VectorOptions> scaleTween = anchoringArea.transform.DOScale(new Vector3(0.6f, 0.6f, 0.6f), 0.3f);
            DG.Tweening.Core.TweenerCore<Quaternion,Vector3,DG.Tweening.Plugins.Options.QuaternionOptions> rotateTween = anchoringArea.transform.DORotate(new Vector3(90, 0, 0), 0.3f);
            DG.Tweening.Core.TweenerCore<Color, Color, DG.Tweening.Plugins.Options.ColorOptions> fadeTween = overlayObject.GetComponent<Image>().DOFade(1, transitionDuration);
            DG.Tweening.TweenSettingsExtensions.Append(sequence, scaleTween);
            DG.Tweening.TweenSettingsExtensions.Join(sequence, rotateTween);
            // Scale and rotation run together for 0.3 s, and the 1 s interval makes the sequence,
            // and so the scene load, take at least 1.3 s.
            DG.Tweening.TweenSettingsExtensions.AppendInterval(sequence, 1.0f);
            DG.Tweening.TweenSettingsExtensions.Join(sequence, fadeTween);
            DG.Tweening.TweenSettingsExtensions.OnComplete(sequence, () =>
            {
                SceneManager.LoadScene(nextScene);
            });

        }
        else
        {
            var sequence = DG.Tweening.DOTween.Sequence();
            DG.Tweening.Core.TweenerCore<Color, Color, DG.Tweening.Plugins.Options.ColorOptions> fadeTween = overlayObject.GetComponent<Image>().DOFade(1, transitionDuration);
            DG.Tweening.TweenSettingsExtensions.Append(sequence, fadeTween);
            DG.Tweening.TweenSettingsExtensions.OnComplete(sequence, () =>
            {
                // Only this branch falls back to WorldOfMusic when no scene name is given.
                if (nextScene == null) nextScene = "WorldOfMusic";

                SceneManager.LoadScene(nextScene);
            });
        }

   		// Runs at call time, before any tween finishes, so it records the scene being left, not
   		// nextScene.
   		SceneSave.lastLoadedScene = SceneManager.GetActiveScene().name;

    }

}
