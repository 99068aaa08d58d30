/*
 * Shows and switches the build target of one app tile between Standalone and UWP. The label text
 * in appName picks which build-type field of the shared static ProfileHandler.loadedProfileData
 * the tile reads and writes, so that data must already be loaded before Start runs. Start only
 * sets the icon from the saved value. Both buttons call ChangeTarget, which flips the stored
 * string, swaps the icon to match and saves the profile. A label that matches no case leaves the
 * icon as set in the editor, and both buttons then do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AppConfiguratorController : MonoBehaviour
{
    [SerializeField] private Image appIcon;
    /// <summary>
    /// Its text is the key for both switch statements, so it must equal one case label exactly,
    /// including letter case and spacing.
    /// </summary>
    [SerializeField] private TextMeshProUGUI appName;
    /// <summary>
    /// Always shows either spriteStandalone or spriteUWP, matching the string stored for this tile.
    /// </summary>
    [SerializeField] private Image appVersionIcon;
    [SerializeField] private Button buttonLeft;
    [SerializeField] private Button buttonRight;
    [SerializeField] private Sprite spriteStandalone;
    [SerializeField] private Sprite spriteUWP;

    private void Start()
    {
        ProfileHandler profileHandler = new ProfileHandler();

        // Only the exact string "Standalone" shows the standalone sprite; any other stored value,
        // including null, shows the UWP sprite.
        switch (appName.text)
        {
            case "Baby Composer":
                if (ProfileHandler.loadedProfileData.buildTypeBC == "Standalone")
                {
                    appVersionIcon.sprite = spriteStandalone;
                }
                else
                {
                    appVersionIcon.sprite = spriteUWP;
                }
                break;
            case "Cornelius Composer":
                if (ProfileHandler.loadedProfileData.buildTypeCC == "Standalone")
                {
                    appVersionIcon.sprite = spriteStandalone;
                }
                else
                {
                    appVersionIcon.sprite = spriteUWP;
                }
                break;
            case "Flute Master":
                if (ProfileHandler.loadedProfileData.buildTypeFM == "Standalone")
                {
                    appVersionIcon.sprite = spriteStandalone;
                }
                else
                {
                    appVersionIcon.sprite = spriteUWP;
                }
                break;
            case "Harmony City":
                if (ProfileHandler.loadedProfileData.buildTypeHC == "Standalone")
                {
                    appVersionIcon.sprite = spriteStandalone;
                }
                else
                {
                    appVersionIcon.sprite = spriteUWP;
                }
                break;
            case "Hello Music":
                if (ProfileHandler.loadedProfileData.buildTypeHM == "Standalone")
                {
                    appVersionIcon.sprite = spriteStandalone;
                }
                else
                {
                    appVersionIcon.sprite = spriteUWP;
                }
                break;
            case "Rhythmic Village":
                if (ProfileHandler.loadedProfileData.buildTypeRV == "Standalone")
                {
                    appVersionIcon.sprite = spriteStandalone;
                }
                else
                {
                    appVersionIcon.sprite = spriteUWP;
                }
                break;
        }

        // Button to switch between Standalone and UWP versions on left button
        buttonLeft.onClick.AddListener(delegate
        {
            // Both buttons run the same toggle, so with only two targets a left click and a right
            // click give the same result.
            ChangeTarget();
         });

        // Button to switch between Standalone and UWP versions on right button
        buttonRight.onClick.AddListener(delegate
        {
            ChangeTarget();
        });
	}

    /// <summary>
    /// Toggles rather than steps through a list. For example, if the matched field holds "UWP", a
    /// click sets it to "Standalone", shows spriteStandalone and saves; a second click sets it back
    /// to "UWP". A value that is neither string is treated as UWP and becomes "Standalone" on the
    /// first click.
    /// </summary>
    private void ChangeTarget()
	{
        switch (appName.text)
		{
            case "Baby Composer":
                if(ProfileHandler.loadedProfileData.buildTypeBC == "Standalone")
				{
                    ProfileHandler.loadedProfileData.buildTypeBC = "UWP";
                    // The icon is set in the same branch as the field, so what the tile shows
                    // stays in step with what is saved.
                    appVersionIcon.sprite = spriteUWP;
                }
                else
				{
                    ProfileHandler.loadedProfileData.buildTypeBC = "Standalone";
                    appVersionIcon.sprite = spriteStandalone;
                }
                // The save sits inside each case, so a click on a tile with an unmatched label
                // changes and saves nothing.
                ProfileHandler.SaveDataToJson();
                break;
            case "Cornelius Composer":
                if (ProfileHandler.loadedProfileData.buildTypeCC == "Standalone")
                {
                    ProfileHandler.loadedProfileData.buildTypeCC = "UWP";
                    appVersionIcon.sprite = spriteUWP;
                }
                else
                {
                    ProfileHandler.loadedProfileData.buildTypeCC = "Standalone";
                    appVersionIcon.sprite = spriteStandalone;
                }
                ProfileHandler.SaveDataToJson();
                break;
            case "Flute Master":
                if (ProfileHandler.loadedProfileData.buildTypeFM == "Standalone")
                {
                    ProfileHandler.loadedProfileData.buildTypeFM = "UWP";
                    appVersionIcon.sprite = spriteUWP;
                }
                else
                {
                    ProfileHandler.loadedProfileData.buildTypeFM = "Standalone";
                    appVersionIcon.sprite = spriteStandalone;
                }
                ProfileHandler.SaveDataToJson();
                break;
            case "Harmony City":
                if (ProfileHandler.loadedProfileData.buildTypeHC == "Standalone")
                {
                    ProfileHandler.loadedProfileData.buildTypeHC = "UWP";
                    appVersionIcon.sprite = spriteUWP;
                }
                else
                {
                    ProfileHandler.loadedProfileData.buildTypeHC = "Standalone";
                    appVersionIcon.sprite = spriteStandalone;
                }
                ProfileHandler.SaveDataToJson();
                break;
            case "Hello Music":
                if (ProfileHandler.loadedProfileData.buildTypeHM == "Standalone")
                {
                    ProfileHandler.loadedProfileData.buildTypeHM = "UWP";
                    appVersionIcon.sprite = spriteUWP;
                }
                else
                {
                    ProfileHandler.loadedProfileData.buildTypeHM = "Standalone";
                    appVersionIcon.sprite = spriteStandalone;
                }
                ProfileHandler.SaveDataToJson();
                break;
            case "Rhythmic Village":
                if (ProfileHandler.loadedProfileData.buildTypeRV == "Standalone")
                {
                    ProfileHandler.loadedProfileData.buildTypeRV = "UWP";
                    appVersionIcon.sprite = spriteUWP;
                }
                else
                {
                    ProfileHandler.loadedProfileData.buildTypeRV = "Standalone";
                    appVersionIcon.sprite = spriteStandalone;
                }
                ProfileHandler.SaveDataToJson();
                break;
        }
	}
}
