/*
 * Moves each listed cloud left by Speed world units per second. When a cloud reaches
 * -OffScreenPosition it jumps to +OffScreenPosition, and OnReset lets subclasses change it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CloudLayer : MonoBehaviour
{
	public List<Cloud> Clouds;
	public float OffScreenPosition = 3900.0f;

	protected virtual void OnValidate()
	{
		// Refills the list in the editor with Cloud components on this object and its children.
		GetComponentsInChildren(Clouds);
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
		foreach (var cloud in Clouds)
		{
			var position = cloud.transform.position;

			position.x -= cloud.Speed * Time.deltaTime;

			if (position.x <= -OffScreenPosition)
			{
				position.x = OffScreenPosition;

				OnReset(cloud);
			}

			cloud.transform.position = position;
		}
	}

	protected virtual void OnReset(Cloud cloud)
	{
	}
}
