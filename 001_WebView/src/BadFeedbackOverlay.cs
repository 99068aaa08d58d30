/*
 * Plays a 1 s feedback effect: the anchoring area shakes while an overlay image fades in over 0.5
 * s and out over 0.5 s, then is hidden.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BadFeedbackOverlay : MonoBehaviour
{
	public IEnumerator BadFeedback()
	{
		// Stops any earlier shake and puts the area back at its local origin, so repeated calls
		// always shake around the same point.
		ShortcutExtensions.DOKill(this.anchoringArea.transform, false);
		ShortcutExtensions.DORestart(this.anchoringArea.transform, true);
		this.anchoringArea.transform.localPosition = new Vector3(0f, 0f, 0f);
		this.imageOverlay.gameObject.SetActive(true);
		Sequence sequence = DOTween.Sequence();
		Tween shake = ShortcutExtensions.DOShakePosition(this.anchoringArea.transform, 1f, 20f, 20, 60f, false, true);
		TweenSettingsExtensions.Append(sequence, shake);
		ShortcutExtensions46.DOFade(this.imageOverlay, 1f, 0.5f);
		yield return new WaitForSeconds(0.5f);
		ShortcutExtensions46.DOFade(this.imageOverlay, 0f, 0.5f);
		yield return new WaitForSeconds(0.5f);
		this.imageOverlay.gameObject.SetActive(false);
		yield break;
	}

	[SerializeField]
	private Image imageOverlay;

	[SerializeField]
	private GameObject anchoringArea;
}
