/// <summary>
/// Extension methods that overwrite every element of a one- or two-dimensional array, in place,
/// with a single value.
/// </summary>
public static class ArrayExtensions
{
    public static void Fill<T>(this T[] array, T value)
    {
        for(int i = 0; i < array.Length; i++)
            array[i] = value;
    }

    public static void Fill<T>(this T[,] array, T value)
    {
        for(int x = 0; x < array.GetLength(0); x++)
            for(int y = 0; y < array.GetLength(1); y++)
                array[x, y] = value;
    }
}
