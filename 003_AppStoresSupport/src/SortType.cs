/// <summary>
/// None means the column is not sorted.
/// </summary>
public enum SortType
{
    None,
    Ascending,
    Descending
}
