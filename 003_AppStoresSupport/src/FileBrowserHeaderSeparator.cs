using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class FileBrowserHeaderSeparator : MonoBehaviour
{
	#region Inspector Variables
	[SerializeField]
	private Camera dialogCamera;

	[SerializeField]
	private FileBrowserDialog dialog;

	[SerializeField]
	private FileBrowserHeader header;

	[SerializeField]
	private FileBrowserHeaderColumn leftHeaderColumn;
	#endregion

	#region Member Variables
	private Coroutine dragCoroutine = null;

	private bool isPointerOver = false;
	#endregion

	#region Methods
	/// <summary>
	/// Raises the pointer enter event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerEnter(BaseEventData eventData)
	{
		// While a column is being dragged, hovering a separator keeps the current cursor and hover
		// state.
		if (!header.IsDraggingColumn)
		{
			isPointerOver = true;
			// The hotspot of 16,16 places the click point at the resize cursor's centre, while the
			// normal cursor uses 3,3.
			Cursor.SetCursor(dialog.ResizeCursorTexture, new Vector2(16, 16), CursorMode.Auto);
		}
	}

	/// <summary>
	/// Raises the pointer exit event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerExit(BaseEventData eventData)
	{
		if (!header.IsDraggingColumn)
		{
			isPointerOver = false;
			// During a resize the resize cursor stays even after the pointer leaves the separator.
			if (dragCoroutine == null)
			{
				Cursor.SetCursor(dialog.NormalCursorTexture, new Vector2(3, 3), CursorMode.Auto);
			}
		}
	}

	/// <summary>
	/// Raises the pointer down event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerDown(BaseEventData eventData)
	{
		// Only one resize runs at a time; a second press while dragging starts nothing new.
		if (dragCoroutine == null)
		{
			dragCoroutine = StartCoroutine(DragCoroutine());
		}
	}

	/// <summary>
	/// Raises the pointer up event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerUp(BaseEventData eventData)
	{
		StopCoroutine(dragCoroutine);
		dragCoroutine = null;
		// The normal cursor returns only if the pointer has already left the separator.
		if (!isPointerOver)
		{
			Cursor.SetCursor(dialog.NormalCursorTexture, new Vector2(3, 3), CursorMode.Auto);
		}
	}

	/// <summary>
	/// A coroutine for dragging this separator.
	/// </summary>
	/// <returns>An enumerator.</returns>
	private IEnumerator DragCoroutine()
	{
		// The drag is measured in the dialog camera's world space from the press point, so width
		// follows total movement rather than per-frame deltas.
		Vector3 startingMousePos = dialogCamera.ScreenToWorldPoint(Input.mousePosition);
		float startingWidth = leftHeaderColumn.Width;

		// Wait one frame before starting to resize.
		yield return null;

		// Runs until OnPointerUp stops it; the Width setter clamps too-small results.
		while (true)
		{
			float currentMousePosX = dialogCamera.ScreenToWorldPoint(Input.mousePosition).x;
			float dragAmount = currentMousePosX - startingMousePos.x;

			leftHeaderColumn.Width = startingWidth + dragAmount;
			yield return null;
		}
	}
	#endregion
}
