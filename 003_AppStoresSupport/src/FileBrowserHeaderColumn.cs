using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FileBrowserHeaderColumn : MonoBehaviour
{
	#region Constants
	// Smallest value allowed for layout sizes and font scale limits
	private const float kMinLayoutElementValue = 0.1f;

	// Rotation to display the ascending arrow
	private static readonly Quaternion upRotation = Quaternion.Euler(0, 0, -90);

	// Rotation to display the descending arrow
	private static readonly Quaternion downRotation = Quaternion.Euler(0, 0, 90);
	#endregion

	#region Properties
	/// <summary>
	/// The FileBrowserColumnType that this column currently is
	/// </summary>
	public FileBrowserColumnType ColumnType { get { return columnType; } }

	/// <summary>
	/// The current SortType for this column
	/// </summary>
	public SortType SortType { get; private set; }

	/// <summary>
	/// The column's text
	/// </summary>
	public string Text { get { return textMeshProField != null ? textMeshProField.text : ""; } }

	/// <summary>
	/// The column's width
	/// </summary>
	public float Width
	{
		get { return layoutElement.preferredWidth; }
		set
		{
			// Width never drops below the layout's minWidth or kMinLayoutElementValue, so a drag
			// past zero stops at that floor.
			float clampedValue = Mathf.Max(value, Mathf.Max(layoutElement.minWidth, kMinLayoutElementValue));
			// The width event fires only on a real change, so repeated sets to a clamped value
			// stay silent.
			if (clampedValue != layoutElement.preferredWidth)
			{
				layoutElement.preferredWidth = clampedValue;
				OnColumnWidthChanged?.Invoke(this);
			}
		}
	}

	/// <summary>
	/// The column's height
	/// </summary>
	public float Height
	{
		get { return layoutElement.preferredHeight; }
		set
		{
			// Height has the same floor as Width; unlike Width it raises no event.
			float clampedValue = Mathf.Max(value, Mathf.Max(layoutElement.minHeight, kMinLayoutElementValue));
			if (clampedValue != layoutElement.preferredHeight)
			{
				layoutElement.preferredHeight = clampedValue;
				if (textMeshProField != null)
				{
					// Font size scales linearly with height and is clamped to a multiple of
					// baseFontSize, e.g. height 60 with base 30 and 14 gives 28, within the 7 to
					// 28 range for the default limits.
					float newFontSize = Mathf.Clamp(baseFontSize * clampedValue / baseHeight, baseFontSize * minFontSize, baseFontSize * maxFontSize);
					if (textMeshProField.fontSize != newFontSize)
					{
						textMeshProField.fontSize = newFontSize;
					}
				}
			}
		}
	}
	#endregion

	#region Events
	/// <summary>
	/// An event for when the column changes its sorting
	/// </summary>
	public event Action<FileBrowserHeaderColumn> OnSortTypeChanged;

	/// <summary>
	/// An event for when the column's width changes
	/// </summary>
	public event Action<FileBrowserHeaderColumn> OnColumnWidthChanged;

	/// <summary>
	/// An event for when the user starts dragging the column
	/// </summary>
	public event Action<FileBrowserHeaderColumn> OnColumnBeginDrag;

	/// <summary>
	/// An event for when the user stops dragging the column
	/// </summary>
	public event Action<FileBrowserHeaderColumn> OnColumnEndDrag;
	#endregion

	#region Inspector Variables
	[Header("References")]

	[SerializeField]
	private Image arrowImage;

	[SerializeField]
	private GameObject spacer;

	[SerializeField]
	private TextMeshProUGUI textMeshProField;

	[SerializeField]
	private LayoutElement layoutElement;

	[SerializeField]
	private FileBrowserColumnType columnType;

	[Header("Values")]

	[SerializeField]
	private float baseHeight = 30.0f;

	[SerializeField]
	private float baseFontSize = 14.0f;

	[SerializeField]
	[Range(kMinLayoutElementValue, 10.0f)]
	private float minFontSize = 0.5f;

	[SerializeField]
	[Range(kMinLayoutElementValue, 10.0f)]
	private float maxFontSize = 2.0f;
	#endregion

	#region Member Variables
	/// <summary>
	/// Whether the user is currently dragging this column
	/// </summary>
	private bool isDragging = false;
	#endregion

	#region Methods
	/// <summary>
	/// Reads the sort state back from how the arrow was left in the scene: hidden means None,
	/// otherwise its rotation decides. A visible arrow at any other rotation leaves SortType
	/// unchanged.
	/// </summary>
	public void Setup()
	{
		if (arrowImage.gameObject.activeSelf)
		{
			if (arrowImage.rectTransform.localRotation == upRotation)
			{
				SortType = SortType.Ascending;
			}
			else if (arrowImage.rectTransform.localRotation == downRotation)
			{
				SortType = SortType.Descending;
			}
		}
		else
		{
			SortType = SortType.None;
		}
	}

	/// <summary>
	/// Sets the column type
	/// </summary>
	/// <param name="newType">The new type for the column</param>
	/// <returns>Whether the type has been changed</returns>
	public bool SetColumnType(FileBrowserColumnType newType)
	{
		if (columnType != newType)
		{
			columnType = newType;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Changes the SortType to the next available SortType
	/// </summary>
	public void ScrollSortType()
	{
		// A click that ends a drag would otherwise also flip the sorting.
		if (isDragging)
		{
			return;
		}
		switch (SortType)
		{
			// From None the column starts ascending; after that it only alternates between
			// Ascending and Descending, never back to None.
			case SortType.None:
				SetSortType(SortType.Ascending);
				break;
			case SortType.Ascending:
				SetSortType(SortType.Descending);
				break;
			case SortType.Descending:
				SetSortType(SortType.Ascending);
				break;
			default:
				Debug.LogError("No valid " + typeof(SortType) + " found");
				return;
		}
		// Listeners hear only user-driven changes here; a direct SetSortType call raises no event.
		OnSortTypeChanged?.Invoke(this);
	}

	/// <summary>
	/// Sets the SortType
	/// </summary>
	/// <param name="sort">The new type for the SortType</param>
	/// <returns>Whether or not the sortType has changed</returns>
	public bool SetSortType(SortType sort)
	{
		// Returning early keeps the arrow and spacer untouched when the value is unchanged.
		if (SortType == sort)
		{
			return false;
		}

		SortType = sort;
		switch(SortType)
		{
			case SortType.None:
				// The spacer takes the arrow's place so the text keeps its position whether or not
				// an arrow shows.
				arrowImage.gameObject.SetActive(false);
				spacer.SetActive(true);
				break;
			case SortType.Ascending:
				arrowImage.rectTransform.localRotation = upRotation;
				arrowImage.gameObject.SetActive(true);
				spacer.SetActive(false);
				break;
			case SortType.Descending:
				arrowImage.rectTransform.localRotation = downRotation;
				arrowImage.gameObject.SetActive(true);
				spacer.SetActive(false);
				break;
			default:
				arrowImage.gameObject.SetActive(false);
				spacer.SetActive(true);
				Debug.LogError("No valid " + typeof(SortType) + " found");
				return false;
		}
		return true;
	}

	/// <summary>
	/// Raises the drag begin event for this column.
	/// </summary>
	/// <param name="baseEventData">The event data.</param>
	public void OnBeginDrag(BaseEventData baseEventData)
	{
		// Set before the event so ScrollSortType ignores clicks for the whole drag.
		isDragging = true;
		OnColumnBeginDrag?.Invoke(this);
	}

	/// <summary>
	/// Raises the drag end event for this column.
	/// </summary>
	/// <param name="baseEventData">The event data.</param>
	public void OnEndDrag(BaseEventData baseEventData)
	{
		isDragging = false;
		OnColumnEndDrag?.Invoke(this);
	}
	#endregion
}
