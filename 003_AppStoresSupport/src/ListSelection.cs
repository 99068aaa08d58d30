using System.Collections;

/// <summary>
///     Manages an index based selection of items with a given index range.
/// </summary>
public class ListSelection
{
    private readonly IList list;

    public ListSelection(IList list)
    {
        CurrentIndex = 0;
        this.list = list;
    }

    public int CurrentIndex { get; private set; }

    /// <summary>
    /// Not checked against the list range.
    /// </summary>
    public void Set(int index)
    {
        CurrentIndex = index;
    }

    public int Reset()
    {
        CurrentIndex = 0;
        return CurrentIndex;
    }

    /// Increment index based selection by one.
    public int Next(bool wrap = true)
    {
        CurrentIndex++;
        CurrentIndex = wrap ? Wrap(CurrentIndex) : Clamp(CurrentIndex);
        return CurrentIndex;
    }

    /// Decrement index based selection by one.
    public int Previous(bool wrap = true)
    {
        CurrentIndex--;
        CurrentIndex = wrap ? Wrap(CurrentIndex) : Clamp(CurrentIndex);
        return CurrentIndex;
    }


    /// <summary>
    /// Works for one step past either end, e.g. with 5 items -1 becomes 4 and 5 becomes 0.
    /// </summary>
    private int Wrap(int index)
    {
        return (index + list.Count) % list.Count;
    }

    /// <summary>
    /// With an empty list this returns -1.
    /// </summary>
    private int Clamp(int index)
    {
        if (index < 0)
        {
            return 0;
        }

        if (index >= list.Count)
        {
            return list.Count - 1;
        }

        return index;
    }
}
