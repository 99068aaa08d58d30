/*
 * Sets the finish dialog's message and firework emission rate from the score percentage that
 * GameController stored, and wires the restart and change-track buttons. Restart closes the dialog
 * and replays a click on the main Play/Pause button. Change-track runs the callback handed over by
 * GameFinishDialog.Create, then closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GameFinishController : MonoBehaviour
{
    [SerializeField] private GameFinishDialog gameFinishDialog;
    [SerializeField] private Button mainSceneImportTrackButton;
    [SerializeField] private Button buttonPlayPause;
    [SerializeField] private Button buttonImportTrack;
    [SerializeField] private Button buttonRestart;
    [SerializeField] private TextMeshProUGUI messageText;
    [SerializeField] private ParticleSystem firworksParticles;

    void Start()
    {
        // Replaces the serialized reference with the scene object of this name.
        buttonPlayPause = GameObject.Find("Button Play Pause").GetComponent<Button>();
        int scorePercentage = GameObject.Find("Game Controller").GetComponent<GameController>().scorePercentage;

        // The bands are checked in order: below 30, 30 to 49, 50 to 69, 70 to 94, and 95 and up.
        // Negative values fall into the first band.
        if(scorePercentage < 30)
        {
            messageText.text = Language.Get("score-level1");
            firworksParticles.SetEmissionRate(3);
        }

        if(scorePercentage >= 30 && scorePercentage < 50)
        {
            messageText.text = Language.Get("score-level2");
            firworksParticles.SetEmissionRate(4);
        }

        if(scorePercentage >= 50 && scorePercentage < 70)
        {
            messageText.text = Language.Get("score-level3");
            firworksParticles.SetEmissionRate(6);
        }

        if(scorePercentage >= 70 && scorePercentage < 95)
        {
            messageText.text = Language.Get("score-level4");
            firworksParticles.SetEmissionRate(9);
        }

        if(scorePercentage >= 95)
        {
            messageText.text = Language.Get("score-level5");
            firworksParticles.SetEmissionRate(12);
        }

        // A score of 100 has already matched the 95-and-up band, so this check must stay last to
        // override that message and raise the rate to 15.
        if(scorePercentage == 100)
        {
            messageText.text = Language.Get("score-level6");
            firworksParticles.SetEmissionRate(15);
        }

        buttonImportTrack.onClick.AddListener(() =>
        {
        });

        buttonRestart.onClick.AddListener(() =>
        {
            gameFinishDialog.Close();
            buttonPlayPause.onClick.Invoke();
        });
    }

    public void SetChangeTrackAction(System.Action onTrackChange)
    {
        buttonImportTrack.onClick.AddListener(() =>
        {
            onTrackChange();
            gameFinishDialog.Close();
        });
    }
}
