/*
 * Adds generation to CloudLayer. At Start it spawns NumClouds prefab clones under this object and
 * gives each a random speed, a uniform scale and a local position within the inspector ranges.
 * Clouds that wrap get a new speed, scale and height but keep the wrapped x.
 */
using UnityEngine;

public class CloudLayerGenerated : CloudLayer
{
	[Header("Generation")]
	public Cloud Prefab;

	public int NumClouds;

	public Vector2 ValidSpeedRange;

	public Vector2 ValidScaleRange;

	public Vector2 ValidHeightRange;

	protected override void Start()
	{
		base.Start();

		GenerateLayer(NumClouds);
	}

	protected override void OnReset(Cloud cloud)
	{
		base.OnReset(cloud);

		SetSpeed(cloud);
		SetScale(cloud);
		SetPositionY(cloud);
	}

	void GenerateLayer(int amount)
	{
		for (var i = 0; i < amount; i++)
		{
			var clone = Instantiate(Prefab, transform);

			// Adding clones to the inherited list is what makes the base Update move them.
			Clouds.Add(clone);

			SetSpeed(clone);
			SetScale(clone);
			SetPositionX(clone);
			SetPositionY(clone);
		}
	}

	private void SetPositionX(Cloud cloud)
	{
		var pos = cloud.transform.localPosition;

		// Starting x spans from half the distance left to the full distance right, for example
		// -1950 to 3900 with the default.
		pos.x = Random.Range(-OffScreenPosition / 2.0f, OffScreenPosition);

		cloud.transform.localPosition = pos;
	}

	private void SetPositionY(Cloud cloud)
	{
		var pos = cloud.transform.localPosition;

		pos.y = Random.Range(ValidHeightRange.x, ValidHeightRange.y);

		cloud.transform.localPosition = pos;
	}

	private void SetScale(Cloud cloud)
	{
		float scale = Random.Range(ValidScaleRange.x, ValidScaleRange.y);

		cloud.transform.localScale = new Vector3(scale, scale, 1);
	}

	private void SetSpeed(Cloud cloud)
	{
		cloud.Speed = Random.Range(ValidSpeedRange.x, ValidSpeedRange.y);
	}
}
