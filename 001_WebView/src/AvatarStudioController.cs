/*
 * Shows the avatar studio after the user's name is set. Start fades the scene in, greets the user
 * by name, finds or creates the shared "Profile" handler and reloads the profile. A coroutine
 * swaps the hint text every five seconds. Confirming marks the profile as created, saves it, and
 * leaves for the trailer or for the scene the user came from.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AvatarStudioController : MonoBehaviour
{

    [SerializeField] private SceneTransitions SceneTransitions;

    [SerializeField] private GameObject anchoringArea;
    [SerializeField] private GameObject whiteOverlay;

    [SerializeField] private TextMeshProUGUI baloonTitle;
    [SerializeField] private GameObject balloonAvatar;
    [SerializeField] private GameObject balloonGenericFace;
    [SerializeField] private Text baloonSubtitle;

    [SerializeField] private Text textHint;

    [SerializeField] private Button backButton;
    [SerializeField] private Button optionsButton;
    [SerializeField] private Button confirmButton;

    [SerializeField] private TextMeshProUGUI userName;
    [SerializeField] public ProfileHandler ProfileHandler;

    private void Start()
    {
        // The hint loop has no exit; it runs until this component's coroutines stop or the object
        // goes away.
        StartCoroutine(TextHintRotator());

        // This reads the static profile before the LoadData call below, so some earlier handler
        // must already have loaded it or this line throws.
        baloonTitle.text = string.Format(Language.Get("welcome-user"), ProfileHandler.loadedProfileData.Name);

        // Arriving from any scene other than name setup swaps the generic face in the balloon for
        // the user's avatar.
        if(SceneSave.lastLoadedScene != "Setup Name Role")
        {
            balloonAvatar.SetActive(true);
            balloonGenericFace.SetActive(false);
        }

        SceneTransitions.EnterScene(whiteOverlay, false);

        // GameObject.Find returns null when nothing is named "Profile", which compares as false
        // here; a handler object is then built so the lookup below cannot miss.
        if(GameObject.Find("Profile") == false) {
            GameObject profileObject = new GameObject("Profile");
            profileObject.AddComponent<ProfileHandler>();
        }
        ProfileHandler = GameObject.Find("Profile").GetComponent<ProfileHandler>();
        ProfileHandler.LoadData();
        userName.text = ProfileHandler.loadedProfileData.Name;

        confirmButton.onClick.AddListener(() => {
            ProfileHandler.loadedProfileData.isProfileCreated = true;
            ProfileHandler.SaveDataToJson();
            // First-time setup goes on to the trailer; every other entry returns to the scene
            // recorded in SceneSave.lastLoadedScene.
            if (SceneSave.lastLoadedScene == "Setup Name Role")
            {
                SceneTransitions.ExitSceneTo(false, null, whiteOverlay, "Trailer");
            }
            else
            {
                SceneTransitions.ExitSceneTo(false, null, whiteOverlay, SceneSave.lastLoadedScene);
            }
        });

    }

    public IEnumerator TextHintRotator()
    {
        while (true)
        {
            textHint.text = "<AT>" + Language.Get("avatar-text-hint1");
            yield return new WaitForSeconds(5);
            textHint.text = "<AT>" + Language.Get("avatar-text-hint2");
            yield return new WaitForSeconds(5);
        }
    }

}
