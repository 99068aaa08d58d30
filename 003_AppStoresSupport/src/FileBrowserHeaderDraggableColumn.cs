using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A visual copy of a header column shown while it is dragged; it holds no events and only mirrors
/// text, sort arrow and width.
/// </summary>
public class FileBrowserHeaderDraggableColumn : MonoBehaviour
{
	#region Constants
	// Rotation to display the ascending arrow
	private static readonly Quaternion upRotation = Quaternion.Euler(0, 0, -90);

	// Rotation to display the descending arrow
	private static readonly Quaternion downRotation = Quaternion.Euler(0, 0, 90);
	#endregion

	#region Properties
	/// <summary>
	/// The current SortType for this column
	/// </summary>
	public SortType SortType { get; private set; }
	#endregion

	#region Inspector Variables
	[SerializeField]
	private Image arrowImage;

	[SerializeField]
	private GameObject spacer;

	[SerializeField]
	private TextMeshProUGUI textMeshProField;

	[SerializeField]
	private LayoutElement layoutElement;

	[SerializeField]
	private RectTransform rectTransform;
	#endregion

	#region Methods
	/// <summary>
	/// Copies the values of another header column
	/// </summary>
	/// <param name="column">The column to copy from</param>
	public void Copy(FileBrowserHeaderColumn column)
    {
		textMeshProField.text = column.Text;
		SetSortType(column.SortType);
		Vector2 newSizeDelta = rectTransform.sizeDelta;
		// Width goes straight into sizeDelta rather than a LayoutElement, so the copy keeps that
		// width only while no layout group drives its size.
		newSizeDelta.x = column.Width;
		rectTransform.sizeDelta = newSizeDelta;
    }

	/// <summary>
	/// Sets the SortType
	/// </summary>
	/// <param name="sort">The new type for the SortType</param>
	/// <returns>Whether or not the sortType has changed</returns>
	public bool SetSortType(SortType sort)
	{
		// An unchanged sort leaves the arrow as it is; the arrow and spacer handling matches
		// FileBrowserHeaderColumn so the copy looks the same.
		if (SortType == sort)
		{
			return false;
		}

		SortType = sort;
		switch (SortType)
		{
			case SortType.None:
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
	#endregion
}
