/*
 * Shows and hides a window by turning its own canvas group on and a set of other canvas groups
 * off, and back again. While the window is open, the shared back button closes it. The back-button
 * callback in place before opening is saved and put back on close. Awake starts the window hidden.
 */
using System;
using UnityEngine;


public class ChooseCustomSongsWindow : MonoBehaviour {
	[SerializeField] private ParentsAreaController parentsArea;
	[SerializeField] private CanvasGroup[] disableWhenOpen;
	[SerializeField] private CanvasGroup thisCanvasGroup;

	private Action backupCallback;

	private void Awake()
	{
		SetActive(false);
	}

	public void ShowCustomSongChooser()
	{
		SetActive(true);
	}

	public void HideCustomSongChooser()
	{
		SetActive(false);
	}

	/// <summary>
	/// Order matters here: the old back callback must be read before ShowBackButton replaces it, or
	/// closing would restore the window's own handler.
	/// </summary>
	private void SetActive(bool active)
	{
		CanvasGroupArraySetActive(disableWhenOpen, !active);
		CanvasGroupSetActive(thisCanvasGroup, active);

		if(active)
		{
			backupCallback = AnchoringPanelController.GetBackButtonCallback();
			AnchoringPanelController.ShowBackButton(HideCustomSongChooser);
		}
		else
		{
			AnchoringPanelController.ShowBackButton(backupCallback);
		}
	}

	private static void CanvasGroupArraySetActive(CanvasGroup[] canvasGroups, bool active)
	{
		foreach(CanvasGroup canvasGroup in canvasGroups)
			CanvasGroupSetActive(canvasGroup, active);
	}

	private static void CanvasGroupSetActive(CanvasGroup canvasGroup, bool active)
	{
		canvasGroup.alpha = active ? 1 : 0;
		canvasGroup.interactable = active;
		canvasGroup.blocksRaycasts = active;
	}

	//Auto-populate the "parentsArea" and "thisCanvasGroup" fields
	void OnValidate() {
		if (parentsArea == null)
			parentsArea = FindObjectOfType<ParentsAreaController>();
		if (thisCanvasGroup == null)
			thisCanvasGroup = GetComponentInParent<CanvasGroup>();
	}
}
