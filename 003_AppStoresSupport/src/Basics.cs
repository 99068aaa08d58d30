using DG.Tweening;
using UnityEngine;

public class Basics : MonoBehaviour
{
    public Transform cubeA;
    public Transform cubeB;

    /// <summary>
    /// Both cubes get the same relative yoyo loop, one through the shortcut extension and one
    /// through DOTween.To, so their motion should match.
    /// </summary>
    void Start()
    {
        // Necessary only if DOTween wasn't initialized through its inspector panel
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

        // Same things can be achieved by tweening or setting things manually
        // ANIMATE CUBE A

        // 1) Standard way: using DOTween shortcut extensions
        cubeA.DOMove(new Vector3(-2, 2, 0), 1)
            .SetRelative()
            .SetLoops(-1, LoopType.Yoyo);

        // 2) Generic way: using DOTween.To
        DOTween.To(() => cubeB.position, x => cubeB.position = x, new Vector3(-2, 2, 0), 1)
            .SetRelative()
            .SetLoops(-1, LoopType.Yoyo);
    }
}
