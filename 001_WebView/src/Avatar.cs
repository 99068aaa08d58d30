/*
 * Shows the player's saved avatar as seven stacked Image layers. On Start it makes sure a
 * GameObject named Profile with a ProfileHandler exists and loads the profile. It then picks a
 * sprite size folder from the name of this object's parent and loads each layer's sprite from
 * Resources, using the layer name and the profile's stored value for that layer.
 */
using UnityEngine;
using UnityEngine.UI;

public class Avatar : MonoBehaviour
{
    [SerializeField] private Image avatarHead = default;
    [SerializeField] private Image avatarHair = default;
    [SerializeField] private Image avatarEyes = default;
    [SerializeField] private Image avatarEyebrows = default;
    [SerializeField] private Image avatarMouth = default;
    [SerializeField] private Image avatarHat = default;
    [SerializeField] private Image avatarAdditions = default;

    private string sizeFolder = default;

    [SerializeField] private ProfileHandler ProfileHandler;

    private void Start()
    {

        // Creating the Profile object when none exists lets the Find below succeed, so this
        // component also works in a scene that has no profile object.
        if (!GameObject.Find("Profile"))
        {
            GameObject profileObject = new GameObject("Profile");
            profileObject.AddComponent<ProfileHandler>();
            
        }
        ProfileHandler = GameObject.Find("Profile").GetComponent<ProfileHandler>();
        // LoadData runs before any layer reads loadedProfileData.
        ProfileHandler.LoadData();

        GameObject parent = transform.parent.gameObject;

        // Main and Costumize Avatar use X-Small, the two balloons use Small, and any other parent,
        // including a renamed one, uses Big.
        if (parent.name == "Main" || parent.name == "Costumize Avatar")
        {
            sizeFolder = "X-Small";
        }
        else if (parent.name == "Notification Balloon" || parent.name == "Welcome Balloon")
        {
            sizeFolder = "Small";
        }
        else
        {
            sizeFolder = "Big";
        }

        // A stored value such as 2/3 gives the resource path Avatar Studio/X-Small/Head/2/3; a
        // missing sprite leaves the Image empty, since Resources.Load returns null.
        avatarHead.sprite = Resources.Load<Sprite>("Avatar Studio" + "/" + sizeFolder + "/Head" + "/" + ProfileHandler.loadedProfileData.Head);
        avatarHair.sprite = Resources.Load<Sprite>("Avatar Studio" + "/" + sizeFolder + "/Hair" + "/" + ProfileHandler.loadedProfileData.Hair);
        avatarEyes.sprite = Resources.Load<Sprite>("Avatar Studio" + "/" + sizeFolder + "/Eyes" + "/" + ProfileHandler.loadedProfileData.Eyes);
        avatarEyebrows.sprite = Resources.Load<Sprite>("Avatar Studio" + "/" + sizeFolder + "/Eyebrows" + "/" + ProfileHandler.loadedProfileData.Eyebrows);
        avatarMouth.sprite = Resources.Load<Sprite>("Avatar Studio" + "/" + sizeFolder + "/Mouth" + "/" + ProfileHandler.loadedProfileData.Mouth);
        avatarHat.sprite = Resources.Load<Sprite>("Avatar Studio" + "/" + sizeFolder + "/Hat" + "/" + ProfileHandler.loadedProfileData.Hat);
        avatarAdditions.sprite = Resources.Load<Sprite>("Avatar Studio" + "/" + sizeFolder + "/Additions" + "/" + ProfileHandler.loadedProfileData.Additions);
    }
}
