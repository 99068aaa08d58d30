/*
 * Tells a tap on the avatar from a long press. OnPointerDown records the time and starts
 * LongPressCounter, which checks each frame and moves to the Avatar Studio scene once 1 s has
 * passed with the pointer still down. OnPointerUp marks the release, which keeps the long press
 * from firing, and runs the tap actions for a short press. startTime, longPress and isPointerUp
 * are the state these share.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class AvatarClickHandler : MonoBehaviour, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler
{
	public void OnPointerDown(PointerEventData pointerEventData)
	{
		this.startTime = Time.time;
		this.longPress = false;
		this.isPointerUp = false;
		base.StartCoroutine(this.LongPressCounter());
	}

	public void OnPointerUp(PointerEventData pointerEventData)
	{
		// While the lessons bar is visible, a release only ends the press: no tap actions run, and
		// it cannot become long.
		this.isPointerUp = true;
		if (!this.extraToolsController.isLessonsBarVisible)
		{
			if (!this.longPress)
			{
				// Turning the labels controller off and on re-runs its Unity OnDisable and
				// OnEnable callbacks.
				this.labelsController.enabled = false;
				this.labelsController.enabled = true;
				if (this.NotificationBalloonsController)
				{
					this.NotificationBalloonsController.gameObject.SetActive(true);
					this.NotificationBalloonsController.ShowNotification(null);
				}
				// Either panel being open closes both, along with their objects.
				if (this.SidebarController.isSearchBarVisible || this.SidebarController.isExitSliderVisible)
				{
					this.SidebarController.isSearchBarVisible = false;
					this.SidebarController.isExitSliderVisible = false;
					this.ExitSlider.SetActive(false);
					this.SidebarSearch.SetActive(false);
				}
			}
		}
	}

	private IEnumerator LongPressCounter()
	{
		while (!this.longPress)
		{
			this.endTime = Time.time;
			// Compares against the time taken at press; releasing first keeps longPress false, so
			// no scene change happens.
			if (this.endTime - this.startTime >= 1f && !this.isPointerUp)
			{
				this.longPress = true;
				this.SceneTransitions.ExitSceneTo(false, null, this.whiteOverlay, "Avatar Studio");
			}
			yield return null;
		}
		yield break;
	}

	[SerializeField]
	private GameObject sideBar;

	[SerializeField]
	private GameObject extraTools;

	[SerializeField]
	private NotificationBalloonsController NotificationBalloonsController;

	[SerializeField]
	private SceneTransitions SceneTransitions;

	[SerializeField]
	private SidebarController SidebarController;

	[SerializeField]
	private GameObject SidebarSearch;

	[SerializeField]
	private GameObject ExitSlider;

	[SerializeField]
	private GameObject whiteOverlay;

	[SerializeField]
	private ExtraToolsController extraToolsController;

	[SerializeField]
	private LabelsController labelsController;

	private TextMeshProUGUI[] buttonLabels;

	private float startTime;

	private float endTime;

	private bool longPress;

	private bool isPointerUp;
}
