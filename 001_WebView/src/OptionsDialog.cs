/*
 * Builds the options dialog from the "Dialogs/Options" prefab and stores the world scene
 * controller on it. OptionsDialogController reads that controller to switch the world scene's
 * behaviour buttons on and off.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using CGTespy.UI;

public class OptionsDialog : Dialog
{
	[Header("Global Objects")]
	[SerializeField] private GameObject dialogBase;
	[SerializeField] public WorldSceneController worldSceneController;

	[Header("Buttons")]
	[SerializeField] private Button okButton;

	public static OptionsDialog Create(WorldSceneController worldSceneController)
	{
		// The callback reloads the profile, applies any name set by ChangeUserName, saves it, and
		// then refreshes the sound state from the saved settings.
		OptionsDialog optionsDialog = (OptionsDialog)Create("Dialogs/Options", delegate
		{
			ProfileHandler profileHandler = new ProfileHandler();
			profileHandler.LoadData();

			OptionsDialogController optionsDialogController = new OptionsDialogController();
			// The name comes from the static field set by ChangeUserName; if it was never set, the
			// saved name stays.
			ProfileHandler.loadedProfileData.Name = OptionsDialogController.username ?? ProfileHandler.loadedProfileData.Name;

            ProfileHandler.SaveDataToJson();

			SoundProfileController.CheckSoundProfileState();
			
		}, null, true, 1);
		optionsDialog.worldSceneController = worldSceneController;

		return optionsDialog;
	}
}
