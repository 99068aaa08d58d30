/*
 * Scales a sprite to cover an orthographic camera's view, multiplied by extraScale, in edit mode
 * as well as play mode. Setup uses Camera.main when no camera is set and this object's renderer
 * when none is set, then runs Update. Update starts the stretch coroutine whenever the screen size
 * differs from the last size handled. The stretch itself runs at the end of that frame.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteRendererStretchToScreen : MonoBehaviour
{
	[SerializeField]
	private Camera         worldCamera;

	[SerializeField]
	private SpriteRenderer spriteRenderer;

    /// <summary>
    /// These start at 0, so the first Update with a real screen size always stretches.
    /// </summary>
    float currentWidth;
    float currentHeight;

    [SerializeField]
    Vector2 extraScale = Vector2.one;

    readonly WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();

	void OnValidate()
	{
		Setup();
	}

	void Start()
	{
        Setup();
	}

	void Setup()
	{
		if (worldCamera == null)
		{
			worldCamera = Camera.main;
		}

		if (spriteRenderer == null)
		{
			spriteRenderer = GetComponent<SpriteRenderer>();
		}

        // Calling Update here applies the size at once, including after inspector edits.
        Update();
	}

	void Update()
	{
        // If the sizing has chaned, redraw it
        if (currentWidth != Screen.width || currentHeight != Screen.height)
        {
            currentWidth  = Screen.width;
            currentHeight = Screen.height;
            
            StartCoroutine(DelayedStretch());
        }
	}

    IEnumerator DelayedStretch()
    {
        yield return endOfFrame;

        StretchToFit(spriteRenderer, worldCamera, extraScale);
    }

	static void StretchToFit(SpriteRenderer spriteRenderer, Camera camera, Vector2 extraScale)
	{
		// Orthographic size is half the view height in world units, and the width follows the
		// screen aspect. For example, size 5 on 1920x1080 gives height 10 and width about 17.78.
		var worldScreenHeight = camera.orthographicSize * 2.0f;
		var worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;
		var rendererHeight = spriteRenderer.sprite.bounds.size.y;
		var rendererWidth = spriteRenderer.sprite.bounds.size.x;

		spriteRenderer.transform.localScale = Vector3.one;

		// Sprite bounds ignore the transform's scale, so the ratio does not depend on the previous
		// stretch. For example, a sprite 2 units wide on a view 17.78 wide gets xScale 8.89.
		var xScale = (worldScreenWidth / rendererWidth) * extraScale.x;
		var yScale = (worldScreenHeight / rendererHeight) * extraScale.y;

		spriteRenderer.transform.localScale = new Vector3(xScale, yScale, 1.0f);
	}
}
