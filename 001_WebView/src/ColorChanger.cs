/*
 * Ping-pongs every listed sprite between Color1 and Color2. CurrentPercent rises by Speed per
 * second to 1, then falls back to 0, and each frame the lerped colour is applied while each
 * renderer keeps its own alpha.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColorChanger : MonoBehaviour
{
	public List<SpriteRenderer> SpriteRenderers;

	public Color Color1;
	public Color Color2;
	public float Speed = 1.0f;

	bool isForward;

	public Color CurrentColor { get; private set; }
	public float CurrentPercent { get; private set; }

	void OnValidate()
	{
		// Shows the Color1 end in the editor whenever inspector values change.
		UpdateColor(0.0f);
	}

	void Start()
	{
		isForward      = true;
		CurrentPercent = 0.0f;

		UpdateColor(CurrentPercent);
	}

	void Update()
	{
		if (isForward == true)
		{
			CurrentPercent += Time.deltaTime * Speed;

			// The percent can overshoot 1 or 0 by one frame's step; Color.Lerp clamps t, so the
			// colour simply holds at the end.
			if (CurrentPercent >= 1.0f)
			{
				isForward = false;
			}
		}
		else
		{
			CurrentPercent -= Time.deltaTime * Speed;

			if (CurrentPercent <= 0.0f)
			{
				isForward = true;
			}
		}

		UpdateColor(CurrentPercent);
	}

	void UpdateColor(float t)
	{
		CurrentColor = Color.Lerp(Color1, Color2, t);

		SetRendererColors(CurrentColor);
	}

	private void SetRendererColors(Color newColor)
	{
		foreach (var spriteRenderer in SpriteRenderers)
		{
			newColor.a = spriteRenderer.color.a;

			spriteRenderer.color = newColor;
		}
	}
}
