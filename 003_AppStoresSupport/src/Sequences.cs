using UnityEngine;
using DG.Tweening;

public class Sequences : MonoBehaviour
{
    public Transform target;

    void Start()
    {
        // ORDER : top down(you can see the order)
        // Create a new sequence object
        Sequence mySequence = DOTween.Sequence();

        // Append moveY animation
        mySequence.Append(target.DOMoveY(2, 1));

        // Join starts the rotation together with the preceding MoveY, so both run during the first
        // second.
        mySequence.Join(target.DORotate(new Vector3(0, 135, 0), 1, RotateMode.Fast));

        // Append scaleY animation
        mySequence.Append(target.DOScaleY(0.2f, 1));

        // Insert (run anytime)
        mySequence.Insert(0f, target.DOMoveX(4, mySequence.Duration(true)).SetRelative());

        // Loops Sequence
        mySequence.SetLoops(4, LoopType.Yoyo);
    }
}
