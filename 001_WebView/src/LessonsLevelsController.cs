/*
 * Wires up the lessons panel. Each of four level buttons opens an inline browser dialog for its
 * level. The blocker button hides the panel, clears the lessons bar flag and asks the sidebar to
 * restore its extra buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class LessonsLevelsController : MonoBehaviour {
	[SerializeField] ExtraToolsController ExtraToolsController;
	[SerializeField] SidebarController SidebarController;

	[SerializeField] Button buttonLevel1;
	[SerializeField] Button buttonLevel2;
	[SerializeField] Button buttonLevel3;
	[SerializeField] Button buttonLevel4;

	[SerializeField] Button blocker;

	private string urlLevel1 = "https://www.lessons.example/wom-slide-mission-sailor-ENG";
	private string urlLevel2 = "https://www.lessons.example/wom-slide-mission-explorer-ENG";
	private string urlLevel3 = "https://www.lessons.example/wom-slide-mission-talent-ENG";
	private string urlLevel4 = "https://www.lessons.example/wom-slide-mission-risingstar-ENG";
	void Start() {
		buttonLevel1.onClick.AddListener(() => {
			// The levels 1 to 4 passed here match the cases that InlineBrowserController's Start
			// handles.
			InlineBrowserDialog.Create(lessonLevel: 1);
		});

		buttonLevel2.onClick.AddListener(() => {
			InlineBrowserDialog.Create(lessonLevel: 2);
		});

		buttonLevel3.onClick.AddListener(() => {
			InlineBrowserDialog.Create(lessonLevel: 3);
		});

		buttonLevel4.onClick.AddListener(() => {
			InlineBrowserDialog.Create(lessonLevel: 4);
		});

		blocker.onClick.AddListener(() => {
			gameObject.SetActive(false);
			ExtraToolsController.isLessonsBarVisible = false;
			SidebarController.RestoreExtraButtonsState();
		});
	SoundProfileController.CheckSoundProfileState();
	}

}
