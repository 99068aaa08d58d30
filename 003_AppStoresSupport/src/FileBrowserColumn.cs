/*
 * Abstract base for one cell of a file browser line. It holds the cell's column type, the file or
 * directory it shows, and its size through a LayoutElement. Setting one kind of info clears the
 * other.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Column base class
/// </summary>
public abstract class FileBrowserColumn : MonoBehaviour
{
	[SerializeField]
	protected FileBrowserColumnType columnType;
	[SerializeField]
	protected LayoutElement layoutElement;

	public FileBrowserColumnType ColumnType => columnType;

	public FileInfo FileInfo { get; private set; }

	public DirectoryInfo DirectoryInfo { get; private set; }

	public virtual float Width
	{
		get => layoutElement.preferredWidth;
		set
		{
			// Width never drops below minWidth or 0.1. For example, a value of 0 with minWidth 20
			// gives 20, and with minWidth 0 gives 0.1.
			float newWidth = Mathf.Max(value, Mathf.Max(layoutElement.minWidth, 0.1f));

			if (newWidth != layoutElement.preferredWidth)
			{
				layoutElement.preferredWidth = newWidth;
			}
		}
	}

	public virtual float Height
	{
		get => layoutElement.preferredHeight;
		set
		{
			float newHeight = Mathf.Max(value, Mathf.Max(layoutElement.minHeight, 0.1f));

			if (newHeight != layoutElement.preferredHeight)
			{
				layoutElement.preferredHeight = newHeight;
			}
		}
	}

	/// <summary>
	/// Returns true only when the type really changes, so callers can tell a rejected or no-op
	/// change from an accepted one.
	/// </summary>
	public virtual bool SetColumnType(FileBrowserColumnType newType)
	{
		if (columnType == newType)
			return false;

		columnType = newType;
		return true;
	}

	public virtual void SetInfo(FileInfo fileInfo)
	{
		FileInfo = fileInfo;
		DirectoryInfo = null;
	}

	public virtual void SetInfo(DirectoryInfo directoryInfo)
	{
		FileInfo = null;
		DirectoryInfo = directoryInfo;
	}
}
