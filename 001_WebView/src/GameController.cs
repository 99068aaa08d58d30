/*
 * Switches the scoring UI on or off from AppConfig.gameMode and ends a round by opening the finish
 * dialog. GameModeOn and ShowScore both zero the shared score and phase counter in GameConfig and
 * restore the score labels. ShowScore stores scorePercentage before it creates the dialog, because
 * the dialog's controller reads that field when it starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public partial class GameController : MonoBehaviour
{
    [SerializeField] private UnityEngine.UI.Button[] buttonTubes;
    [SerializeField] private TextMeshProUGUI[] buttonTubesKeys;
    [SerializeField] private GameObject scoreObj;
    [SerializeField] public UnityEngine.UI.Text textScore;
    [SerializeField] public TextMeshProUGUI textPercentage;
    [SerializeField] public AudioSource audioSourcePoints, audioSourceLevelUp;
    [SerializeField] public Button buttonGameSwitch;
    [SerializeField] GameObject gameModeText;
    [SerializeField] AppController appController;
    [SerializeField] TracksController tracksController;
    [SerializeField] public GameObject badFeedbackOverlayObj;
    /// <summary>
    /// Read by GameFinishController when the finish dialog starts; it is set only in ShowScore.
    /// </summary>
    public int scorePercentage;

    void Start()
    {
        if(AppConfig.gameMode)
        {
            GameModeOn();
        }
        else
        {
            GameModeOff();
        }
    }

    public void GameModeOn()
    {
        scoreObj.SetActive(true);
        ResetHits();
        GameConfig.gameScore = 0;
        GameConfig.phaseCounter = 0;
        textScore.text = "0 <size=30%>pt</size>";
        textPercentage.text = "0%";
        textScore.color = new Color32(199, 142, 23, 255);
    }

    public void GameModeOff()
    {
        scoreObj.SetActive(false);
    }



    public void ResetHits()
    {
       // Keeps the list length and only clears each flag.
       for(int i = 0; i < GameConfig.hitOnTime.Count; i++)
        { 
            GameConfig.hitOnTime[i] = false;
        }
    }

    public IEnumerator ShowScore()
    {
        // Computed in integer arithmetic before the float conversion, so 150 points out of 400
        // gives 37, not 37.5.
        float percentage = GameConfig.gameScore * 100 / GameConfig.maxScore;
        scorePercentage = Mathf.RoundToInt(percentage);
        // The dialog receives the score strings before the reset below, so it shows the finished
        // round's values.
        GameFinishDialog.Create(GameConfig.gameScore.ToString(), percentage.ToString() + "%", appController.ChangeImportTrack);
        GameConfig.gameScore = 0;
        GameConfig.phaseCounter = 0;
        textScore.text = "0 <size=30%>pt</size>";
        textPercentage.text = "0%";
        textScore.color = new Color32(199, 142, 23, 255);
        appController.DoStop();
        yield return null;
    }
}
