using System.Collections.Generic;

/// <summary>
///     Generic history class.
///     Allows to freely move the active index. This allows to go back and forward without losing/modifying any history
///     items.
///     But when a new history item is added, all items after the active index will be deleted.
/// </summary>
/// <typeparam name="T"></typeparam>
public class HistoryGeneric<T>
{
    private int currentIndex;

    private readonly List<T> list = new List<T>();


    public void Clear()
    {
        list.Clear();
        currentIndex = 0;
    }

    /// <summary>
    /// Adding after going back drops the forward entries first, e.g. [A,B,C] at index 0 plus D
    /// gives [A,D] at index 1.
    /// </summary>
    public void Add(T item)
    {
        // Remove all items after current index
        for (int i = list.Count - 1; i > currentIndex; i--)
        {
            list.RemoveAt(i);
        }

        list.Add(item);
        currentIndex = list.Count - 1;
    }

    /// <summary>
    /// After removal the index moves back one, so the previous entry becomes current; removing at
    /// index 0 keeps index 0.
    /// </summary>
    public void RemoveCurrent()
    {
        list.RemoveAt(currentIndex);
        if (currentIndex > 0)
        {
            currentIndex--;
        }
    }


    public T Current => list[currentIndex];
    /// <summary>
    /// Callers must check CanGoBack first; at index 0 this reads index -1 and throws.
    /// </summary>
    public T Back()
    {
        currentIndex--;
        return list[currentIndex];
    }

    /// <summary>
    /// Callers must check CanGoForward first, or the index runs past the end.
    /// </summary>
    public T Forward()
    {
        currentIndex++;
        return list[currentIndex];
    }

    public bool CanGoBack()
    {
        return currentIndex > 0;
    }

    public bool CanGoForward()
    {
        return currentIndex < list.Count - 1;
    }
}
