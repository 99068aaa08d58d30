using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FileBrowserHeader : MonoBehaviour
{
    #region events and classes
    public event Action<int, float, FileBrowserColumnType> OnColumnWidthChanged;
	public event Action<FileBrowserColumnType, SortType> OnSortTypeChanged;

	public event Action<int, FileBrowserColumnType, int, FileBrowserColumnType> OnColumnMoved;
    #endregion

    [Header("References"), SerializeField]
	private FileBrowserDialog dialog;
	[SerializeField]
	private Camera dialogCamera;

	[SerializeField]
	private LayoutGroup contentLayout;

	[SerializeField]
	private LayoutGroup headerLayout;

	/// <summary>
	/// Content RectTransform. This will be used to compare the position we need to set the header to.
	/// </summary>
	[SerializeField]
	private RectTransform contentRectTransform;
	/// <summary>
	/// Header's Rect Transform.
	/// </summary>
	[SerializeField]
	private RectTransform headerRectTransform;

	[SerializeField]
	private Image headerBackground;

	/// <summary>
	/// A list of the header columns.
	/// </summary>
	[Header("Columns & Separators"), SerializeField]
	private List<FileBrowserHeaderColumn> columns;
	/// <summary>
	/// A list of the header separators, one per column (at its right edge), in the columns' order.
	/// </summary>
	[SerializeField, Space]
	private List<FileBrowserHeaderSeparator> separators;

	[SerializeField, Space]
	private FileBrowserHeaderDraggableColumn draggableColumn;

	private Coroutine columnDragCoroutine;

	public FileBrowserColumnType CurrentColumnType { get; private set; }

	public SortType CurrentSortType { get; private set; }

	public bool IsDraggingColumn { get; private set; }

	
	private void Update()
	{
		// Set the header to the correct position.
		float newX = contentRectTransform.anchoredPosition.x;
		// Keeps the header horizontally aligned with scrolled content every frame.
		if (headerRectTransform.anchoredPosition.x != newX)
		{
			headerRectTransform.anchoredPosition = new Vector2(newX, headerRectTransform.anchoredPosition.y);
		}
	}

	/// <summary>
	/// This should be called only once at the game's start.
	/// <para>Subscribes all the columns.</para>
	/// <para>Gets the inital column and sortyType.</para>
	/// </summary>
	public void Setup()
	{
		draggableColumn.gameObject.SetActive(false);

		foreach (FileBrowserHeaderColumn column in columns)
		{
			column.Setup();
			column.OnSortTypeChanged += SortTypeChanged;
			column.OnColumnWidthChanged += ColumnWidthChanged;
			column.OnColumnBeginDrag += OnColumnBeginDrag;
			column.OnColumnEndDrag += OnColumnEndDrag;

			// If several columns start sorted, the last one in the list wins.
			if (column.SortType != SortType.None)
			{
				CurrentColumnType = column.ColumnType;
				CurrentSortType = column.SortType;
			}
		}
	}

	/// <summary>
	/// Sets the height of the header, also updates the file text size
	/// </summary>
	/// <param name="height"></param>
	public void SetHeight(float height)
	{
		// Set up column height
		for (int i = 0; i < columns.Count; i++)
		{
			columns[i].Height = height;
		}

		// Update window padding for new height
		int newPadding = (int)height + 10;

		if (contentLayout.padding.top != newPadding)
		{
			contentLayout.padding.top = newPadding;
		}

		Vector2 backgroundSizeDelta = headerBackground.rectTransform.sizeDelta;
		// The background covers column height plus the header layout's vertical padding.
		float newHeaderHeight = height + headerLayout.padding.top + headerLayout.padding.bottom;
		if (backgroundSizeDelta.y != newHeaderHeight)
		{
			backgroundSizeDelta.y = newHeaderHeight;
			headerBackground.rectTransform.sizeDelta = backgroundSizeDelta;
		}
	}

	public void SetWidth(FileBrowserColumnType columnType, float width)
	{
		for (int i = 0; i < columns.Count; i++)
		{
			if (columns[i].ColumnType == columnType)
			{
				columns[i].Width = width;
			}
		}
	}

	public void SetWidth(int columnIndex, float width)
	{
		columns[columnIndex].Width = width;
	}

	public void SetSortType(FileBrowserColumnType columnType, SortType sortType)
	{
		CurrentColumnType = columnType;
		CurrentSortType = sortType;

		foreach (FileBrowserHeaderColumn column in columns)
		{
			if (column.ColumnType != columnType)
			{
				column.SetSortType(SortType.None);
			}
			else
			{
				column.SetSortType(sortType);
			}
		}
	}
	
	private void SortTypeChanged(FileBrowserHeaderColumn sender)
	{
		foreach (FileBrowserHeaderColumn column in columns)
		{
			// Every other column is reset so only one column shows a sort state.
			if (column.ColumnType != sender.ColumnType)
			{
				column.SetSortType(SortType.None);
			}
			else
			{
				CurrentColumnType = column.ColumnType;
				CurrentSortType = column.SortType;

				OnSortTypeChanged?.Invoke(column.ColumnType, column.SortType);
			}
		}
	}

	private void ColumnWidthChanged(FileBrowserHeaderColumn sender)
	{
		int columnIndex = columns.IndexOf(sender);

		if (columnIndex < 0)
		{
			Debug.LogError("Column not in header column list!");
			return;
		}

		OnColumnWidthChanged?.Invoke(columnIndex, sender.Width, sender.ColumnType);
	}

	private void OnColumnBeginDrag(FileBrowserHeaderColumn sender)
	{
		// A second begin-drag while one is running keeps the first coroutine.
		if (columnDragCoroutine == null)
		{
			columnDragCoroutine = StartCoroutine(DragCoroutine(sender));
		}

		IsDraggingColumn = true;

		// The cursor hotspot is offset 3 by 3 pixels from the texture's corner.
		Cursor.SetCursor(dialog.NormalCursorTexture, new Vector2(3, 3), CursorMode.Auto);
	}

	private void OnColumnEndDrag(FileBrowserHeaderColumn sender)
	{
		if (columnDragCoroutine != null)
		{
			StopCoroutine(columnDragCoroutine);
			columnDragCoroutine = null;
		}
		else
		{
			Debug.LogError($"Drag stopped but we weren't dragging anything.");
		}

		// Hidden even when no drag was recorded, so the copy never stays visible.
		draggableColumn.gameObject.SetActive(false);

		IsDraggingColumn = false;
	}

	/// <summary>
	/// Drags the column, checks if we need to swap.
	/// </summary>
	private IEnumerator DragCoroutine(FileBrowserHeaderColumn draggedColumn)
	{
		// Copy dragged column
		draggableColumn.Copy(draggedColumn);
		draggableColumn.transform.localPosition = draggedColumn.transform.localPosition;
		draggableColumn.gameObject.SetActive(true);

		Vector3 draggablePos = draggableColumn.transform.localPosition;

		float startDraggableX = draggablePos.x;
		// Positions are taken in the dialog camera's world space, which FindColumnAtWorldX
		// compares against.
		float startMouseX = dialogCamera.ScreenToWorldPoint(Input.mousePosition).x;
		float prevMouseX = startMouseX;

		// Waits a frame before tracking so the copy is shown before it moves.
		yield return null;

		while (true)
		{
			float currentMouseX = dialogCamera.ScreenToWorldPoint(Input.mousePosition).x;

			if (currentMouseX != prevMouseX)
			{
				// Mouse moving

				float deltaDrag = currentMouseX - startMouseX;

				// Calc & set position
				draggablePos.x = startDraggableX + deltaDrag;
				draggableColumn.transform.localPosition = draggablePos;

				// Check swapping
				TrySwap(draggedColumn, currentMouseX, startMouseX);

				prevMouseX = currentMouseX;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Checks if we need to swap a column with a different one.
	/// </summary>
	/// <param name="currentMouseX">The current x position of the mouse.</param>
	private void TrySwap(FileBrowserHeaderColumn draggedColumn, float currentMouseX, float startMouseX)
	{
		FileBrowserHeaderColumn swapWith = FindColumnAtWorldX(currentMouseX, draggedColumn);

		if (swapWith == null)
		{
			// We're not over another column. 
			return;
		}

		// Check direction
		int dragDirection = (int)(currentMouseX - startMouseX);

		if (dragDirection < 0)
		{
			dragDirection = -1;
		}
		else if (dragDirection > 0)
		{
			dragDirection = 1;
		}

		// Get columns border X and check if we are past it
		if (Mathf.Abs(swapWith.transform.position.x + dragDirection * swapWith.Width / 2f - currentMouseX) < draggedColumn.Width)
		{
			SwapColumn(draggedColumn, swapWith);
		}
	}

	/// <summary>
	/// Swaps 2 columns in our list and then moves the header columns in the correct spot.
	/// </summary>
	/// <param name="dragged">The column that was dragged.</param>
	/// <param name="swapWith">The column we're swapping places with.</param>
	private void SwapColumn(FileBrowserHeaderColumn dragged, FileBrowserHeaderColumn swapWith)
	{
		// Swap column types in array
		int draggedColumnIndex = columns.IndexOf(dragged);
		int swapWithColumnIndex = columns.IndexOf(swapWith);

		// Separators are indexed like columns, so each column's separator moves with it; the list
		// must have at least as many entries as indices used.
		FileBrowserHeaderSeparator draggedSeparator = separators[draggedColumnIndex];
		FileBrowserHeaderSeparator swapSeparator = separators[swapWithColumnIndex];

		columns[swapWithColumnIndex] = dragged;
		columns[draggedColumnIndex] = swapWith;

		separators[swapWithColumnIndex] = draggedSeparator;
		separators[draggedColumnIndex] = swapSeparator;

		// Swap objects
		int dragSiblingIndex = dragged.transform.GetSiblingIndex();
		int swapSiblingIndex = swapWith.transform.GetSiblingIndex();

		// Sibling order drives the layout group, so swapping siblings moves the columns on screen.
		dragged.transform.SetSiblingIndex(swapSiblingIndex);
		swapWith.transform.SetSiblingIndex(dragSiblingIndex);

		// Do the same for separators
		dragSiblingIndex = draggedSeparator.transform.GetSiblingIndex();
		swapSiblingIndex = swapSeparator.transform.GetSiblingIndex();

		draggedSeparator.transform.SetSiblingIndex(swapSiblingIndex);
		swapSeparator.transform.SetSiblingIndex(dragSiblingIndex);

		// Call Move event
		OnColumnMoved?.Invoke(draggedColumnIndex, dragged.ColumnType, swapWithColumnIndex, swapWith.ColumnType);
	}

	/// <summary>
	/// Finds the column at the given x location.
	/// </summary>
	/// <param name="x">The X we need to check.</param>
	/// <param name="ignore">The column we should ignore.</param>
	/// <returns></returns>
	private FileBrowserHeaderColumn FindColumnAtWorldX(float x, FileBrowserHeaderColumn ignore = null)
	{
		foreach (FileBrowserHeaderColumn column in columns)
		{
			if (column == ignore)
				continue;

			float columnX = column.transform.position.x;

			// Assumes each column's pivot is centred, so its span is centre plus or minus half the
			// width.
			float minX = columnX - column.Width / 2;
			float maxX = columnX + column.Width / 2;

			if (x >= minX && x <= maxX)
			{
				// Found it
				return column;
			}
		}

		return null;
	}
}
