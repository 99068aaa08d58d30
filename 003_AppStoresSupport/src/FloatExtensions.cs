/// <summary>
/// Maps a value linearly from one range onto another; for example, 5 in 0..10 maps to 50 in 0..100.
/// </summary>
public static class FloatExtensions
{
    public static float Remap(this float value, float oldMin, float oldMax, float newMin, float newMax)
    {
        float oldRange = oldMax - oldMin;
        float newRange = newMax - newMin;
        return (value - oldMin) / oldRange * newRange + newMin;
    }
}
