/*
 * After a half-second pause, scrolls the credits from their starting position down to the bottom
 * at a fixed rate, then closes the credits dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsDialogController : MonoBehaviour {
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private CreditsDialog creditsDialog;

    private const float AutoScrollDuration = 15f;

    private void Start() {
        StartCoroutine(AutoScrollRoutine());
    }

    private System.Collections.IEnumerator AutoScrollRoutine() {
        yield return new WaitForSeconds(0.5f);

        float verticalMostlyNormalizedPosition = scrollRect.verticalNormalizedPosition;
        while (verticalMostlyNormalizedPosition > 0f) {
            // The position drops by deltaTime/15 each frame, so a scroll from the top (1) takes 15
            // s and one starting at 0.5 takes 7.5 s.
            verticalMostlyNormalizedPosition -= Time.deltaTime / AutoScrollDuration;
            scrollRect.verticalNormalizedPosition = verticalMostlyNormalizedPosition;
            yield return null;
        }

        creditsDialog.Close(false);
    }
}
