/*
 * While enabled, the object's scale pulses once per second: a half-second punch of scale on each
 * axis with no vibrato or elasticity.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;

public class ObjectPoppingAnimation : MonoBehaviour
{
    [SerializeField] public float scale = 0.04f;
    private void OnEnable()
    {
        // Each enable starts a new loop; disabling the component stops it.
        StartCoroutine(ObjectPop());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private IEnumerator ObjectPop()
    {
        while (true)
        {
            this.gameObject.transform.DOPunchScale(new Vector3(scale, scale, scale), 0.5f, 0, 0f);
            yield return new WaitForSeconds(1);
        }
    }
}
