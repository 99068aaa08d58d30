/// <summary>
///     FileBrowser can be sorted by either (see FileBrowser.SetSortType())
///     CreationDate, ModificationDate, Name or Size.
/// </summary>
public enum FileBrowserColumnType
{
    Name,
    CreationDate,
    ModificationDate,
    Size,
    Image
}
