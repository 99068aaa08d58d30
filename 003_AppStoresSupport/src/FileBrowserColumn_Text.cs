using System.IO;
using TMPro;
using UnityEngine;

/// <summary>
/// Text column class
/// </summary>
[RequireComponent(typeof(TextMeshProUGUI))]
public class FileBrowserColumn_Text : FileBrowserColumn
{
	[Header("References"), SerializeField]
	private TextMeshProUGUI textMeshProField;

	[Header("Values"), SerializeField]
	private float baseHeight = 30;
	[SerializeField]
	private float baseFontSize = 14;
	[SerializeField, Range(0.1f, 10)]
	private float minFontSize = 0.5f;
	[SerializeField, Range(0.1f, 10)]
	private float maxFontSize = 2;

	public override float Height
	{
		get => layoutElement.preferredHeight;
		set
		{
			float newHeight = Mathf.Max(value, Mathf.Max(layoutElement.minHeight, 0.1f));

			if (newHeight != layoutElement.preferredHeight)
			{
				layoutElement.preferredHeight = newHeight;

				if (textMeshProField != null)
				{
					// Resize text to new height
					float newFontSize = Mathf.Clamp(baseFontSize * newHeight / baseHeight, baseFontSize * minFontSize, baseFontSize * maxFontSize);

					if (textMeshProField.fontSize != newFontSize)
					{
						textMeshProField.fontSize = newFontSize;
					}
				}
			}
		}
	}

	public override bool SetColumnType(FileBrowserColumnType newType)
	{
		if (newType == FileBrowserColumnType.Image)
			return false;

		return base.SetColumnType(newType);
	}

	public override void SetInfo(FileInfo fileInfo)
	{
		base.SetInfo(fileInfo);

		bool hasValidColumn = true;

		// Size is handled only for files; for directories it falls to the default branch and the
		// text is hidden.
		if (columnType == FileBrowserColumnType.Size)
		{
			textMeshProField.text = BytesToReadableString(fileInfo.Length);
		}
		else
		{
			hasValidColumn = SetInfo_Base(fileInfo);
		}

		// Columns with no text for this entry are hidden instead of keeping stale text.
		textMeshProField.enabled = hasValidColumn;
	}
	
	public override void SetInfo(DirectoryInfo directoryInfo)
	{
		base.SetInfo(directoryInfo);

		bool hasValidColumn = SetInfo_Base(directoryInfo);
		textMeshProField.enabled = hasValidColumn;
	}

	/// <summary>
	/// Sets the column's text depending on column type
	/// </summary>
	/// <param name="info">The file/directory we need to display on this line.</param>
	/// <returns>True, if this column has the capability to display every parametrer for the given File/Directory (if it is not image or size).</returns>
	private bool SetInfo_Base(FileSystemInfo info)
	{
		bool hasValidColumn = true;

		switch (columnType)
		{
			case FileBrowserColumnType.Name:
				textMeshProField.text = info.Name;
				break;

			case FileBrowserColumnType.CreationDate:
				// "d" and "t" use the current culture's short date and short time formats.
				textMeshProField.text = info.CreationTime.ToString("d") + " " + info.CreationTime.ToString("t");
				break;
			
			case FileBrowserColumnType.ModificationDate:
				textMeshProField.text = info.LastWriteTime.ToString("d") + " " + info.LastWriteTime.ToString("t");
				break;

			default:
				hasValidColumn = false;
				break;
		}

		return hasValidColumn;
	}

	/// <summary>
	/// Converts byte sizes in human readable format
	/// </summary>
	/// <param name="sizeInBytes">The byte size of a given file/directory as a 64 bit integer.</param>
	/// <returns>Human readable format of the given parameter with byte, kb, mb, gb, tb suffix.</returns>
	public static string BytesToReadableString(long sizeInBytes)
	{
		int prefixCounter = 0;

		// Shrink value until its size matches one of the supported suffixes (b, kb, mb, gb, tb)
		while (sizeInBytes > 1024 && prefixCounter < 4)
		{
			sizeInBytes /= 1024;
			prefixCounter++;
		}

		switch (prefixCounter)
		{
			case 0:
				return sizeInBytes.ToString() + "B";

			case 1:
				return sizeInBytes.ToString() + "KB";

			case 2:
				return sizeInBytes.ToString() + "MB";

			case 3:
				return sizeInBytes.ToString() + "GB";

			// Anything past terabytes is still labelled TB, with the value divided only four
			// times.
			default:
			case 4:
				return sizeInBytes.ToString() + "TB";
		}
	}
}
