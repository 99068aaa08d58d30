/// <summary>
/// A named group of file extensions used to filter the file picker; Extensions holds whatever was
/// passed and may be empty.
/// </summary>
public struct ExtensionFilter
{
	#region Properties
	/// <summary>
	/// The name of the filter
	/// </summary>
	public string Name;

	/// <summary>
	/// The file extensions the filter accepts
	/// </summary>
	public string[] Extensions;
	#endregion

	#region Constructor
	public ExtensionFilter(string filterName, params string[] filterExtensions)
	{
		Name = filterName;
		Extensions = filterExtensions;
	}
	#endregion
}
