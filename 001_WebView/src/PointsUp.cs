/*
 * Animates a points popup to world Y 40 while fading its text out over 0.75 seconds.
 */
using DG.Tweening;
using UnityEngine;

public class PointsUp : MonoBehaviour
{
    private void Start()
    {
        gameObject.transform.DOMoveY(40, 0.75f);
        gameObject.GetComponent<TMPro.TextMeshProUGUI>().DOFade(0, 0.75f);
    }
}
