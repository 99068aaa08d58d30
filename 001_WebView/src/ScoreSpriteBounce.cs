/*
 * Makes the object bounce endlessly from Start: a DOTween sequence punches its scale by 0.2 over
 * half a second and SetLoops(-1) repeats it.
 */
using UnityEngine;
using DG.Tweening;

public class ScoreSpriteBounce : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        var sequence = DOTween.Sequence();

        Tween tween = transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.5f, 10, 0f);
        sequence.Append(tween);


        sequence.SetLoops(-1);
        sequence.OnComplete(() =>
        {
            transform.DOKill();
            transform.DORestart(true);
        });
    }

}
