using UnityEngine;

public class SpecialOfferTeachersNotification : MonoBehaviour
{
    [SerializeField] private ProfileHandler profileHandler = null;
    private int counter = 0;

    private void Start()
    {
        profileHandler.LoadData();

        // The counter holds the number of earlier entries to this scene, read before it is
        // increased below.
        counter = ProfileHandler.loadedProfileData.specialOfferCounter;
        
        //If it is one of the first times, an additional offer is shown.
        if (counter == 3 || counter == 10)
        {
            AppMessageDialog.Create(Language.Get("teachers-special-offer"),
                      Language.Get("teachers-special-offer-button"),
                      delegate {
                          Application.OpenURL(
                              "https://www.music-publisher.example/worldofmusicforschools"
                          );
                      }
            );
        }
        //Else, default offer notification.
        else if(counter%20 == 0)
        {
            AppMessageDialog.Create(Language.Get("teachers-special-offer"), 
                    Language.Get("teachers-special-offer-button"),
                    delegate {
                        Application.OpenURL(
                            "https://www.music-publisher.example/worldofmusicforschools"
                        );
                    }
            );
        }

        //Increases and saves the variable every time the Educator enters the World Scene
        ProfileHandler.loadedProfileData.specialOfferCounter++;
        ProfileHandler.SaveDataToJson();
    }
}
