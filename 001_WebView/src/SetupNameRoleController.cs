/*
 * Loads the saved profile, shows its name in an input field and lets the user pick one of two
 * roles. Start makes sure a "Profile" object with a ProfileHandler exists and loads its data
 * before reading it. It then restores the saved role and wires the buttons. The role methods
 * update the two role visuals and write userType, saving on every choice. The confirm button
 * stores the typed name, and only a non-empty name is saved and leads on to the next scene.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SetupNameRoleController : MonoBehaviour
{

	#region Unity Editor
	[SerializeField] private SceneTransitions SceneTransitions = null;

	[SerializeField] private GameObject anchoringArea = null;
	[SerializeField] private GameObject whiteOverlay = null;
	[SerializeField] private Button confirmButton = null;

	[SerializeField] private GameObject glowInput = null;
	[SerializeField] private GameObject glowRole = null;

	[SerializeField] private Text buttonPressText = null;
	[SerializeField] private Text balloonSubtitle = null;

	[SerializeField] private TMP_InputField inputName = null;

	// Data management
	[SerializeField] private ProfileHandler ProfileHandler = null;

	[SerializeField] private Button buttonEducator = null;
	[SerializeField] private Button buttonStudent = null;
	
	[SerializeField] private Image spriteEducator = null;
	[SerializeField] private Image spriteStudent = null;
	[SerializeField] private TextMeshProUGUI textEducator = null;
	[SerializeField] private TextMeshProUGUI textStudent = null;

	[SerializeField] private GameObject checkEducator = null;
	[SerializeField] private GameObject checkStudent = null;
	#endregion

	private void Start() 
	{
		SceneTransitions.EnterScene(whiteOverlay, false);
		
		// GameObject.Find only sees active objects; if none is named "Profile", one is created so
		// the lookup below always finds a ProfileHandler.
		if(!GameObject.Find("Profile")) 
		{
			var profileObject = new GameObject("Profile");
			profileObject.AddComponent<ProfileHandler>(); 

		}
		// This overwrites any Inspector-assigned ProfileHandler with the component on the
		// "Profile" object.
		ProfileHandler = GameObject.Find("Profile").GetComponent<ProfileHandler>(); 

		// Must run before loadedProfileData is read below.
		ProfileHandler.LoadData();

		inputName.text = ProfileHandler.loadedProfileData.Name;

		// Listeners run in the order added, so the name is copied into the profile before the
		// second listener checks and saves it.
		confirmButton.onClick.AddListener(delegate
		{
			ProfileHandler.loadedProfileData.Name = inputName.text;
		});
		confirmButton.onClick.AddListener(delegate
		{
			// On an empty name a localized dialog is shown and the scene stays open; the name is
			// still copied in memory but not saved by this listener.
			if(inputName.text.Length >= 1)
			{
				ProfileHandler.SaveDataToJson();
				SceneTransitions.ExitSceneTo(false, null, whiteOverlay, "Avatar Studio");
			}
			else 
			{
				Debug.Log("Too Small!");
				AppMessageDialog.Create(Language.Get("name-empty"), Language.Get("button-ok"));
			}
		});

		// Restores the saved selection; any other value, such as an empty userType, leaves neither
		// role marked. Each branch also saves the profile again.
		switch(ProfileHandler.loadedProfileData.userType)
		{
			case "Educator":
				SetEducatorUser();
				break;
			case "Student":
				SetStudentUser();
				break;
		}

		buttonEducator.onClick.AddListener(delegate
		{
			SetEducatorUser();
			ChangeGlowToRole();
		});
		buttonStudent.onClick.AddListener(delegate
		{
			SetStudentUser();
			ChangeGlowToRole();
		});
		
	}

	void SetEducatorUser()
	{
		// Alpha 70 of 255 dims the chosen sprite to roughly 27% opacity, while the other sprite
		// goes back to fully opaque.
		spriteEducator.color = new Color32(255, 255, 255, 70);
		checkEducator.SetActive(true);
		spriteStudent.color = new Color32(255,255,255,255);
		checkStudent.SetActive(false);
		ProfileHandler.loadedProfileData.userType = "Educator";
		// Saved right away, so the role persists even if the user never presses confirm.
		ProfileHandler.SaveDataToJson();
	}
	void SetStudentUser()
	{
		spriteStudent.color = new Color32(255, 255, 255, 70);
		checkStudent.SetActive(true);
		spriteEducator.color = new Color32(255,255,255,255);
		checkEducator.SetActive(false);		
		ProfileHandler.loadedProfileData.userType = "Student";
		ProfileHandler.SaveDataToJson();
	}

	public void ChangeHighlight()
	{
		buttonPressText.text = "<AT>" + Language.Get("finished-press");
	}

	/// <summary>
	/// Keeps exactly one of the two glow objects active.
	/// </summary>
	public void ChangeGlowToRole()
	{
		glowInput.SetActive(false); 
		glowRole.SetActive(true); 

	}
	public void ChangeGlowToInput()
	{
		glowInput.SetActive(true); 
		glowRole.SetActive(false); 

	}



}
