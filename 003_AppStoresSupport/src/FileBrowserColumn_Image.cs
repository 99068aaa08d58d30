/*
 * Image cell that shows a sprite for the file's extension or for a directory, taken from the icons
 * passed to SetIcons. SetIcons must run before SetInfo, or an error is logged and the sprite is
 * set to null.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Image column
/// </summary>
[RequireComponent(typeof(Image))]
public class FileBrowserColumn_Image : FileBrowserColumn
{
	[SerializeField]
	private Image image;

	/// <summary>
	/// Icons for column images
	/// </summary>
	public FileBrowserIcons Icons { get; private set; }

	public override bool SetColumnType(FileBrowserColumnType newType)
	{
		// Accepts only the Image type, so this cell can never become a text column.
		if (newType != FileBrowserColumnType.Image)
			return false;
		
		return base.SetColumnType(newType);
	}

	public override void SetInfo(FileInfo fileInfo)
	{
		base.SetInfo(fileInfo);

		if (Icons == null)
			Debug.LogError("Icons Is null!");
		
		image.sprite = Icons?.GetSpriteForExtension(FileInfo.Extension);
	}
	
	public override void SetInfo(DirectoryInfo directoryInfo)
	{
		base.SetInfo(directoryInfo);

		if (Icons == null)
			Debug.LogError("Icons Is null!");
		
		image.sprite = Icons?.DirectorySprite;
	}

	public void SetIcons(FileBrowserIcons icons)
	{
		// Null is logged and ignored, keeping the icons already set.
		if (icons == null)
		{
			Debug.LogError("Icons Is null!");
			return;
		}
		
		if (icons != Icons)
		{
			Icons = icons;
		}
	}
}
