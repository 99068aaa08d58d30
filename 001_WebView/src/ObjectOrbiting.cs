using UnityEngine;

/// <summary>
/// Moves its object round its starting position while enabled, one step every intervalToMove
/// seconds: up and down only, or round a circle when horizontalMove is set. speed is the angle
/// covered per second in radians. Disabling puts the object back where it started.
/// </summary>
public class ObjectOrbiting : MonoBehaviour
{
	public float speed = 1f;
	public float intervalToMove = 0.02f;
	public bool horizontalMove;

	[SerializeField] private float radius = 0.1f;

	private Vector3 startPosition;
	private float angle;
	private float timer;

	private void Awake()
	{
		startPosition = transform.localPosition;
	}

	private void Update()
	{
		timer += Time.deltaTime;
		if (timer < intervalToMove)
			return;

		angle += speed * timer;
		timer = 0f;

		// The circle passes through the starting point, so the first step does not jump.
		float x = horizontalMove ? (Mathf.Cos(angle) - 1f) * radius : 0f;
		float y = Mathf.Sin(angle) * radius;
		transform.localPosition = startPosition + new Vector3(x, y, 0f);
	}

	private void OnDisable()
	{
		transform.localPosition = startPosition;
		angle = 0f;
		timer = 0f;
	}
}
