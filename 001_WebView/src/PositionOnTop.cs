/*
 * Keeps this sprite resting on top of Target, also in edit mode. Whenever either renderer's
 * extents change, it waits for the end of the frame. It then places this object above Target's
 * position by the sum of both half-heights, so their edges meet when each sprite is centred on its
 * transform.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
[RequireComponent(typeof(SpriteRenderer))]
public class PositionOnTop : MonoBehaviour
{
	public SpriteRenderer Target;

	SpriteRenderer spriteRenderer;
	Vector3        thisExtents;
	Vector3        targetExtents;

    readonly WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();

	void Start()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	void Update()
	{
		if (thisExtents != spriteRenderer.bounds.extents || targetExtents != Target.bounds.extents)
		{
			thisExtents   = spriteRenderer.bounds.extents;
			targetExtents = Target.bounds.extents;

            StartCoroutine(DelayedPosition());
		}
	}

    IEnumerator DelayedPosition()
    {
        yield return endOfFrame;

        // Uses the extents captured when the coroutine started. For example, half-heights 1 and 2
        // put this object 3 units above Target.
        transform.position = Target.transform.position + new Vector3(0.0f, thisExtents.y + targetExtents.y, 0.0f);
    }
}
