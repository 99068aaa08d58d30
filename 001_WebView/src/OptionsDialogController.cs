using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OptionsDialogController : MonoBehaviour
{
	// popup dialog
	[SerializeField] private OptionsDialog optionsDialog;

	// scene transition variables
	[SerializeField] private SceneTransitions SceneTransitions;
	[SerializeField] private GameObject whiteOverlay;

	[SerializeField] private Button changeUsernameButton;
	[SerializeField] private Button costumizeAvatarButton;
	[SerializeField] private Button creditsButton;
	[SerializeField] private GameObject nameInputObject;
	[SerializeField] private TMP_InputField nameInput;
	[SerializeField] private TextMeshProUGUI savedUsername;
	[SerializeField] private TextMeshProUGUI appVersion;

	// Toggles
	[SerializeField] private AwesomeToggle soundsEffects;
	[SerializeField] private AwesomeToggle soundsAmbience;
	[SerializeField] private GameObject subareaBehaviourController;

    // Options tab
    [SerializeField] private Button behaviourAlertOptionsButton;
    [SerializeField] private Button appsConfiguratorButton;
    [SerializeField] private Button alertOptionsButton;

    // Apps Configurator sub area
    [SerializeField] private GameObject appsConfiguratorTab;

	// Alert Options sub area
	[SerializeField] private AwesomeToggle toggleAlertSound;
	[SerializeField] private AwesomeToggle toggleAlertLights;
	[SerializeField] private AwesomeToggle toggleAlertMovement;
	[SerializeField] private AwesomeToggle toggleAlertDestroy;

	[SerializeField] private GameObject alertOptionsTab;

	// Buttons
	[SerializeField] private Button buttonOkSecondary;
	[SerializeField] private Button buttonOkAlertOptions;
	[SerializeField] private Button buttonOk;
    [SerializeField] private Slider sliderPrimary;
    [SerializeField] private Slider sliderSecondary;

    // Dropdown lists
    [SerializeField] private TMP_Dropdown dropdownMicrophone;
	[SerializeField] private TMP_Dropdown dropdownLanguage;

	// Discounts button
	[SerializeField] private Button buttonDiscounts;

	// Behaviour Controller and its interlinked feature to the rating system
	[SerializeField] private AwesomeToggle behaviourController;
	[SerializeField] private AwesomeToggle interlinkedRatings;

	// App view mode
	[SerializeField] private TextMeshProUGUI appViewModeText;

	// Views
	[SerializeField] private GameObject subareaBanner;

	// Language flags
	[SerializeField] private Image flag;
	[SerializeField] private Sprite flagEn_gb;
	[SerializeField] private Sprite flagDe_de;
	[SerializeField] private Sprite flagPt_pt;
	private List<string> languages = new List<string>();

	// Stars (Behaviour Controller)
	[SerializeField] private GameObject starsObject;

    // Button for Educators
    [SerializeField] private Button buttonEducator;
    [SerializeField] private Button buttonStudent;

    // Sprite of the button for Educators
    [SerializeField] private Image spriteEducator;
    [SerializeField] private Image spriteStudent;

    [SerializeField] private TextMeshProUGUI textEducator;
    [SerializeField] private TextMeshProUGUI textStudent;

    public List<string> microphoneDevicesList;
    MicrophoneManager microphoneManager;
	int selectedMicrophoneId;
	public static string username;

	/// <summary>
	/// Fills every control from the saved profile and wires the listeners; also marks the discounts
	/// button as seen.
	/// </summary>
	private void Start()
	{
		// The banner sub area is only shown in the partnership version
		if (!AppMode.isZalnoRixVersion)
		{
			subareaBanner.SetActive(false);
		}

		// If the user type is an Educator, the toggles and the button will appear in OptionsDialogUI
		if (ProfileHandler.loadedProfileData.userType == "Educator")
		{
			subareaBehaviourController.SetActive(true);
		}
		else
		{
			subareaBehaviourController.SetActive(false);
		}

		// Discounts button
		if (ProfileHandler.loadedProfileData.seenDiscountsButton)
		{
			buttonDiscounts.GetComponent<ObjectPoppingAnimation>().enabled = false;
		}
		else
		{
			buttonDiscounts.GetComponent<ObjectPoppingAnimation>().enabled = true;
		}

		// Iterate over all Apps View Mode setting and show the text for each one

		int viewOptionResult = ProfileHandler.loadedProfileData.appViewOptions;

		// Values outside 0 to 3 leave the view-mode text as authored.
		switch (viewOptionResult)
		{
			case 0:
				appViewModeText.text = Language.Get("view-nothing");
				break;
			case 1:
				appViewModeText.text = Language.Get("view-titles");
				break;
			case 2:
				appViewModeText.text = Language.Get("view-icons");
				break;
			case 3:
				appViewModeText.text = Language.Get("view-names");
				break;
		}

		// Saved after the pop animation choice above, so the animation shows only on the first
		// visit.
		ProfileHandler.loadedProfileData.seenDiscountsButton = true;
		ProfileHandler.SaveDataToJson();

		nameInput.text = ProfileHandler.loadedProfileData.Name;
		savedUsername.text = ProfileHandler.loadedProfileData.Name;

		// Display the current version
		appVersion.text = "v" + Application.version;

		// Change username sequence (opens an input field and a submit button)
		changeUsernameButton.onClick.AddListener(delegate
		{
			nameInputObject.SetActive(true);
			changeUsernameButton.gameObject.SetActive(false);
		});

		// Costumize Avatar button takes the user to the Avatar Scene
		costumizeAvatarButton.onClick.AddListener(delegate
		{
			SceneTransitions.ExitSceneTo(false, null, whiteOverlay, "Avatar Studio");
		});

		// Toggles for sound effects and ambience behaviours
		soundsEffects.isOn = ProfileHandler.loadedProfileData.soundEffects;
		soundsAmbience.isOn = ProfileHandler.loadedProfileData.soundAmbience;

		soundsEffects.onValueChanged.AddListener(delegate (bool state)
		{
			CheckSoundProfile();
		});
		soundsAmbience.onValueChanged.AddListener(delegate (bool state)
		{
			CheckSoundProfile();
		});

		// Deploy credits dialog box
		creditsButton.onClick.AddListener(delegate
		{
			CreditsDialog.Create(null);
		});

		// Button to enter the Apps Configurator subarea
		appsConfiguratorButton.onClick.AddListener(delegate
		{
			appsConfiguratorTab.SetActive(true);
			SoundProfileController.CheckSoundProfileState();

			// The secondary slider moves to 1 when either sub area opens; the OK buttons set the
			// primary slider back.
			sliderSecondary.value = 1;
		});

		// Button to enter the Alert Options subarea
		alertOptionsButton.onClick.AddListener(delegate
		{
			alertOptionsTab.SetActive(true);
			SoundProfileController.CheckSoundProfileState();

			sliderSecondary.value = 1;

			// Switches will start with what the user saved for the Alerts Options
			toggleAlertSound.isOn = ProfileHandler.loadedProfileData.behaviourControllerSound;
			toggleAlertLights.isOn = ProfileHandler.loadedProfileData.behaviourControllerLightEffects;
			toggleAlertMovement.isOn = ProfileHandler.loadedProfileData.behaviourControllerMovement;
			toggleAlertDestroy.isOn = ProfileHandler.loadedProfileData.behaviourControllerDestroy;
		});

		// Button to save changes and exit the sub area of Apps Configurator
		buttonOkSecondary.onClick.AddListener(delegate
		{
			ProfileHandler.SaveDataToJson();

			appsConfiguratorTab.SetActive(false);

			sliderPrimary.value = 1;
		});

		// Button to save changes and exit the sub area of Alert Options
		buttonOkAlertOptions.onClick.AddListener(delegate
		{
			ProfileHandler.loadedProfileData.behaviourControllerSound = toggleAlertSound.isOn;
			ProfileHandler.loadedProfileData.behaviourControllerLightEffects = toggleAlertLights.isOn;
			ProfileHandler.loadedProfileData.behaviourControllerMovement = toggleAlertMovement.isOn;
			ProfileHandler.loadedProfileData.behaviourControllerDestroy = toggleAlertDestroy.isOn;

			ProfileHandler.SaveDataToJson();

			alertOptionsTab.SetActive(false);

			sliderPrimary.value = 0.2f;
		});

		// Button to redirect to the promotion page to get discounts from special events
		buttonDiscounts.onClick.AddListener(delegate
		{
			Application.OpenURL("https://www.store.example/wom/subscriptions");
		});

		// Microphone select, channels available. Default device set.
		for (int i = 0; i < Microphone.devices.Length; i++)
		{
			microphoneDevicesList.Add(Microphone.devices[i]);
		}

		if (microphoneDevicesList.Count > 0)
		{
			dropdownMicrophone.AddOptions(microphoneDevicesList);
		}
		else
		{
			// With no device a placeholder entry is added and the dropdown is locked, since an
			// empty dropdown has nothing to show.
			dropdownMicrophone.interactable = false;
			microphoneDevicesList.Add("No devices available!");
			dropdownMicrophone.AddOptions(microphoneDevicesList);
		}

		// Sets the chosen microphone as selected channel
		dropdownMicrophone.value = ProfileHandler.loadedProfileData.microphone;

		// Behaviour Controller activation status
		behaviourController.isOn = ProfileHandler.loadedProfileData.behaviourController;
		interlinkedRatings.isOn = ProfileHandler.loadedProfileData.behaviourControllerInterlinkedRatings;

		// Open sound profile settings
		SoundProfileController.CheckSoundProfileState();

		// Language Dropdown List

		languages.Add(Language.Get("language-en-gb"));
		languages.Add(Language.Get("language-pt-pt"));
		languages.Add(Language.Get("language-de-de"));

		dropdownLanguage.AddOptions(languages);

		// Check out which flag is being used to set the option to the tab

		switch (ProfileHandler.loadedProfileData.language)
		{
			case "en_gb":

				dropdownLanguage.value = 0;
				// Needed so the caption shows the chosen language when the value is set in code.
				dropdownLanguage.RefreshShownValue();
				flag.sprite = flagEn_gb;

				break;

			case "pt_pt":

				dropdownLanguage.value = 1;
				dropdownLanguage.RefreshShownValue();
				flag.sprite = flagPt_pt;

				break;

			case "de_de":

				dropdownLanguage.value = 2;
				dropdownLanguage.RefreshShownValue();
				flag.sprite = flagDe_de;

				break;
		}

		// Checks if the Behaviour Controller is on, and make the Alert Option button clickable
		behaviourAlertOptionsButton.interactable = ProfileHandler.loadedProfileData.behaviourController;
	}

	// Interlinked to the options menu to turn the ratings ON or OFF
	public void SwitchInterlinkedRatings()
	{
		// Interlinked ratings are only interactable when the Behaviour Controller is on
		interlinkedRatings.interactable = behaviourController.isOn;

		// Save changes on data
		ProfileHandler.loadedProfileData.behaviourControllerInterlinkedRatings = interlinkedRatings.isOn;
		ProfileHandler.SaveDataToJson();

		// Throws if no active object named "Behaviour Controller" with a StarsController exists.
		GameObject.Find("Behaviour Controller").GetComponent<StarsController>().interlinkedRatings = interlinkedRatings.isOn;
	}

	// Verify sound profile options
	public void CheckSoundProfile()
	{
		// Save sound profiles state
		ProfileHandler.loadedProfileData.soundAmbience = soundsAmbience.isOn;
		ProfileHandler.loadedProfileData.soundEffects = soundsEffects.isOn;
		ProfileHandler.SaveDataToJson();

		SoundProfileController.CheckSoundProfileState();
	}

	// Microphone change (from select list)
	public void ChangeMicrophoneDevice()
	{
		selectedMicrophoneId = dropdownMicrophone.value;

		// Saves selection
		ProfileHandler.loadedProfileData.microphone = dropdownMicrophone.value;
		ProfileHandler.SaveDataToJson();
	}

	// Modifies the username displayed in the options
	public void ChangeUserName()
	{
		// An empty entry is ignored, so the saved name is kept.
		if (nameInput.text.Length >= 1)
		{
			savedUsername.text = nameInput.text;
			username = savedUsername.text;
		}
	}

	// Toggle ON/OFF the behaviour controller
	public void SwitchBehaviourController()
	{
		// Alert options only clickable when behaviour controlle is on
		behaviourAlertOptionsButton.interactable = behaviourController.isOn;

		// Interlinked ratings is only interactable if the Behaviour Controller is on
		interlinkedRatings.interactable = behaviourController.isOn;

		// Save changes on data
		ProfileHandler.loadedProfileData.behaviourController = behaviourController.isOn;
		ProfileHandler.SaveDataToJson();

		// Shows the Behaviour Controller button on World Scene
		optionsDialog.worldSceneController.buttonBehaviourGoodPlanet.interactable = behaviourController.isOn;
		optionsDialog.worldSceneController.buttonBehaviourGoodPlanet.GetComponent<ButtonAddons>().enabled = behaviourController.isOn;
		optionsDialog.worldSceneController.buttonBehaviourBadPlanet.interactable = behaviourController.isOn;
		optionsDialog.worldSceneController.buttonBehaviourBadPlanet.GetComponent<ButtonAddons>().enabled = behaviourController.isOn;
	}

	// Language dropdown options
	public void SetLanguage()
	{
		// It also saves the game data

		switch (dropdownLanguage.value)
		{
			case 0:
				Language.Load(LanguageZone.EN_GB, true);
				ProfileHandler.loadedProfileData.language = "en_gb";
				flag.sprite = flagEn_gb;
				break;

			case 1:
				Language.Load(LanguageZone.PT_PT, true);
				ProfileHandler.loadedProfileData.language = "pt_pt";
				flag.sprite = flagPt_pt;
				break;

			case 2:
				Language.Load(LanguageZone.DE_DE, true);
				ProfileHandler.loadedProfileData.language = "de_de";
				flag.sprite = flagDe_de;
				break;
		}

		// Saved after the switch; a value outside 0 to 2 saves the profile with the language
		// unchanged.
		ProfileHandler.SaveDataToJson();

		// Updates the notification messages
		if (GameObject.Find("Notification Balloon"))
		{
			GameObject.Find("Notification Balloon").GetComponent<NotificationBalloonsController>().ShowNotification(null);
		}
	}
}
