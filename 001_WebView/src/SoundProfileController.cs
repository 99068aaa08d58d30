/*
 * Applies the loaded profile's sound settings to the scene. Every active Button that has
 * ButtonAddons gets EnableSounds from soundEffects, and an object named "Ambience Sound", if
 * present, has its AudioSource enabled from soundAmbience. It runs once on Start and is static, so
 * the sidebar can reapply it after new buttons become active.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundProfileController : MonoBehaviour
{
    private void Start()
    {
        CheckSoundProfileState();
    }

    public static void CheckSoundProfileState()
    {
        if (!ProfileHandler.loadedProfileData.soundEffects)
        {
            Button[] buttons = FindObjectsOfType<Button>();
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].GetComponent<ButtonAddons>())
                {
                    buttons[i].GetComponent<ButtonAddons>().EnableSounds = false;
                }
            }
        }
        else
        {
            Button[] buttons = FindObjectsOfType<Button>();
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].GetComponent<ButtonAddons>())
                {
                    buttons[i].GetComponent<ButtonAddons>().EnableSounds = true;
                }
            }
        }

        // GameObject.Find matches only active objects, so a disabled ambience object is skipped.
        if(GameObject.Find("Ambience Sound"))
        {
            if(!ProfileHandler.loadedProfileData.soundAmbience)
            {
                GameObject.Find("Ambience Sound").GetComponent<AudioSource>().enabled = false;
            }
            else
            {
                GameObject.Find("Ambience Sound").GetComponent<AudioSource>().enabled = true;
            }
        }
    }
}
