/*
 * Small setters for a ParticleSystem's start colour and emission rate, applied through Unity's
 * module handles.
 */
using UnityEngine;

public static class ParticleSystemExtensions
{
    public static void ChangeColor(this ParticleSystem particleSystem, Color[] colorArray)
    {
        // Fixed mode steps between keys instead of blending: colorArray[0] covers times up to
        // 0.33, [1] up to 0.66 and [2] the rest. Needs at least three colours; any extra ones are
        // ignored, and alpha stays 1.
        var gradient = new Gradient();
        gradient.mode = GradientMode.Fixed;
        gradient.SetKeys(
                    new GradientColorKey[] { new GradientColorKey(colorArray[0], 0.33f), new GradientColorKey(colorArray[1], 0.66f), new GradientColorKey(colorArray[2], 1f) },
                    new GradientAlphaKey[] { new GradientAlphaKey(1f, 0.33f), new GradientAlphaKey(1f, 0.66f), new GradientAlphaKey(1f, 1f) }
        );
        // main is a handle to the system's module, so setting startColor on it takes effect
        // without writing it back.
        var main = particleSystem.main;
        main.startColor = new ParticleSystem.MinMaxGradient(gradient);
    }

    /// <summary>
    /// Sets how many particles the system emits per second.
    /// </summary>
    public static void SetEmissionRate(this ParticleSystem particleSystem, float rate)
    {
        var emission = particleSystem.emission;
        emission.rateOverTime = rate;
    }
}
