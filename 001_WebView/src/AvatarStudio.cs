/*
 * Lets the user edit one avatar layer, chosen by the name of the preview Image's parent, such as
 * Head or Hair. Start reads the layer's stored type/number value from the profile on the Profile
 * object, which must already exist. The arrows step the variant number inside the current type
 * folder, and the element button steps the type. Each change loads the small preview and the big
 * sprite for the matching child of the main avatar, writes the new value back into the profile and
 * saves it to JSON.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AvatarStudio : MonoBehaviour
{
	[SerializeField] private GameObject mainAvatarObject = default;

	[SerializeField] private Image thisElement = default;
	[SerializeField] private Button elementButton = default;
	[SerializeField] private Button arrowNext = default;
	[SerializeField] private Button arrowPrev = default;

	[SerializeField] private Text balloonSubtitle;
	[SerializeField] private Text buttonPressText;

	private string elementParentName;
	private string[] elementValues;
    private int elementType;
    private int elementNumber;
    private string elementPath;
    private string fullElementPathSmall;
    private string fullElementPathBig;

	private GameObject childOnMainObject;

    UnityEngine.Object[] resourcesElementFolder;
    UnityEngine.Object[] resourcesElementTypesFolder;

	private int elementCounter;

	[SerializeField] private ProfileHandler ProfileHandler;

	private bool changedTextHighlight = false;

	private void Start()
	{
		ProfileHandler = GameObject.Find("Profile").GetComponent<ProfileHandler>();

		elementParentName = thisElement.transform.parent.name;

		string element = "";

		switch (elementParentName)
		{
			case "Head":
				element = ProfileHandler.loadedProfileData.Head;
				break;
			case "Eyes":
				element = ProfileHandler.loadedProfileData.Eyes;
				break;
			case "Mouth":
				element = ProfileHandler.loadedProfileData.Mouth;
				break;
			case "Hair":
				element = ProfileHandler.loadedProfileData.Hair;
				break;
			case "Eyebrows":
				element = ProfileHandler.loadedProfileData.Eyebrows;
				break;
			case "Hat":
				element = ProfileHandler.loadedProfileData.Hat;
				break;
			case "Additions":
				element = ProfileHandler.loadedProfileData.Additions;
                break;
		}

		thisElement.sprite = Resources.Load<Sprite>("Avatar Studio" + "/Small/" + elementParentName + "/" + element);

		// The stored value must be two integers joined by '/', e.g. "2/5" gives type 2 and variant
		// 5; any other form makes int.Parse or the index throw. A parent name matching no case
		// leaves element empty, which fails here too.
		elementValues = element.Split(char.Parse("/"));

		elementType = int.Parse(elementValues[0]);
		elementNumber = int.Parse(elementValues[1]);

		// Hat and Additions get no arrow listeners; their element button advances the variant
		// instead, through ElementTypeChange.
		if (elementParentName != "Hat" && elementParentName != "Additions")
		{
			arrowNext.onClick.AddListener(() =>
			{
				AvatarElementChange("Next");
			});

			arrowPrev.onClick.AddListener(() =>
			{
				AvatarElementChange("Previous");
			});
		}

		elementButton.onClick.AddListener(() =>
		{
			ElementTypeChange();
		});
		
		SoundProfileController.CheckSoundProfileState();
	}

	private string elementsRootPath = "Avatar Studio";
	
	/// <summary>
	/// Any direction other than "Next" or "Previous", including null, keeps the variant number (the
	/// last one of a type folder that has fewer) and only reloads and saves it.
	/// </summary>
	public void AvatarElementChange(string direction)
	{
		if (changedTextHighlight == false)
		{
			ChangeTextHighlight();
		}

		// Variants are taken to be numbered 1 to the count of Texture2D assets in the current type
		// folder, and that count drives the wrap: with 4 assets, Next from 4 gives 1 and Previous
		// from 1 gives 4.
		resourcesElementFolder = Resources.LoadAll(elementsRootPath + "/Small/" + elementParentName + "/" + elementType, typeof(Texture2D));

		if (direction == "Next")
		{
			if (elementNumber < resourcesElementFolder.Length)
			{
				elementNumber = elementNumber + 1;
			}
			else
			{
				elementNumber = 1;
			}
		}
		else if (direction == "Previous")
		{
			if (elementNumber > 1)
			{
				elementNumber = elementNumber - 1;
			}
			else
			{
				elementNumber = resourcesElementFolder.Length;
			}
		}
		else if (elementNumber > resourcesElementFolder.Length)
		{
			// A type folder with fewer variants gives its last one.
			elementNumber = resourcesElementFolder.Length;
		}

        Debug.Log(elementNumber);
        Debug.Log(fullElementPathBig);

        // elementPath has the same type/number form that Start parses, so the saved value
        // round-trips.
        elementPath = elementType.ToString() + "/" + elementNumber;
		fullElementPathSmall = elementsRootPath + "/Small/" + elementParentName + "/" + elementPath;
		fullElementPathBig = elementsRootPath + "/Big/" + elementParentName + "/" + elementPath;
		thisElement.sprite = Resources.Load<Sprite>(fullElementPathSmall);

        // The main avatar needs a child named exactly like this layer; without one, Find returns
        // null and the gameObject access throws.
        childOnMainObject = mainAvatarObject.transform.Find(elementParentName).gameObject;
        childOnMainObject.GetComponent<Image>().sprite = Resources.Load<Sprite>(fullElementPathBig);

		switch (elementParentName)
		{
			case "Head":
				ProfileHandler.loadedProfileData.Head = elementPath;
				break;
			case "Eyes":
				ProfileHandler.loadedProfileData.Eyes = elementPath;
				break;
			case "Mouth":
				ProfileHandler.loadedProfileData.Mouth = elementPath;
				break;
			case "Hair":
				ProfileHandler.loadedProfileData.Hair = elementPath;
				break;
			case "Eyebrows":
				ProfileHandler.loadedProfileData.Eyebrows = elementPath;
				break;
			case "Hat":
				ProfileHandler.loadedProfileData.Hat = elementPath;
				break;
			case "Additions":
				ProfileHandler.loadedProfileData.Additions = elementPath;
				break;
		}
		// The profile is saved on every change, not only when editing ends.
		ProfileHandler.SaveDataToJson();
	}

	private int dirCount = 0;
	/// <summary>
	/// Steps the type folder for layers that have several, wrapping to 1 after the last: Head has
	/// 2, so type 2 goes to 1. Hat, Additions and Mouth have only variants, so the button steps
	/// their variant instead. A parent name matching no case leaves dirCount at 0, which always
	/// yields type 1.
	/// </summary>
	public void ElementTypeChange()
	{
		if (elementParentName == "Hat" || elementParentName == "Additions" || elementParentName == "Mouth")
		{
			AvatarElementChange("Next");
		}
		else
		{
			switch(elementParentName)
			{
				case "Head":
					dirCount = 2;
					break;
				case "Eyebrows":
					dirCount = 4;
					break;
				case "Eyes":
					dirCount = 4;
					break;
				case "Hair":
					dirCount = 7;
					break;
				case "Default":
					dirCount = 1;
					break;
			}

			if (elementType + 1 <= dirCount)
			{
				elementType++;
			}
			else
			{
				elementType = 1;
			}
			// A null direction keeps the variant number, or the new type folder's last one.
			AvatarElementChange(null);
		}
	}


	public void ChangeTextHighlight()
	{
		// Substring(4) drops the first four characters of the localized text and throws if the
		// text is shorter than that.
		balloonSubtitle.text = Language.Get("create-pirate").Substring(4);
		buttonPressText.text = "<AT>" + Language.Get("finished-press");
	}
}
