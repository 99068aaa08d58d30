using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.IO;

public class FileBrowserLine : MonoBehaviour
{
	/// <summary>
	/// Enabled when IsSelected is true.
	/// </summary>
	[SerializeField]
	private Image highlight;

	[SerializeField]
	private RectTransform rectTransform;

	/// <summary>
	/// A list containing references to all our columns.
	/// </summary>
	[SerializeField]
	private List<FileBrowserColumn> columns;

	/// <summary>
	/// How long for a click to be considered a double-click.
	/// </summary>
	[SerializeField]
	private float doubleClickTime = 0.5f;

	/// <summary>
	/// Starts at zero, so a click within doubleClickTime of startup counts as a double click.
	/// </summary>
	private float lastClickTimestamp;

	/// <summary>
	/// When this bool is true, highlight gets enabled.
	/// </summary>
	public bool IsSelected
	{
		get => highlight.enabled;
		set
		{
			if (highlight.enabled != value)
			{
				highlight.enabled = value;
			}
		}
	}

	public FileInfo FileInfo { get; private set; }

	public DirectoryInfo DirectoryInfo { get; private set; }

	public List<FileBrowserColumn> Columns => columns;

	public RectTransform RectTransform => rectTransform;

	public event Action<FileBrowserLine> OnClickEvent;
	public event Action<FileBrowserLine> OnDoubleClickEvent;

	public void SetInfo(FileSystemInfo info, FileBrowserIcons icons)
	{
		// Exactly one of FileInfo and DirectoryInfo is non-null for a file or directory argument.
		FileInfo = info as FileInfo;
		DirectoryInfo = info as DirectoryInfo;

		foreach (FileBrowserColumn column in columns)
		{
			// Icons are handed to image columns before SetInfo, which needs them.
			if (column.ColumnType == FileBrowserColumnType.Image)
				((FileBrowserColumn_Image)column).SetIcons(icons);
			
			if (FileInfo != null)
			{
				column.SetInfo(FileInfo);
			}
			else
			{
				column.SetInfo(DirectoryInfo);
			}
		}
	}

	public void OnClick()
	{
		// A double click does not reset the timestamp, so a third quick click also counts as a
		// double click.
		if (Time.time - lastClickTimestamp <= doubleClickTime)
		{
			// Double Click
			OnDoubleClickEvent?.Invoke(this);
		}
		else
		{
			// Single Click
			lastClickTimestamp = Time.time;
			// The first click of a pair also raises the single-click event.
			OnClickEvent?.Invoke(this);
		}
	}

	public void OnPointerEnter()
	{
	}

	public void OnPointerExit()
	{
	}
}
