/*
 * Builds one string sprite and one name label per string of standard guitar tuning, then colours
 * either the current string or all strings with the chord colour of their open-string pitch class.
 * SetupStringsOnly must run before UpdateCurrentString or LightUpAllStrings, since it creates the
 * lists they index.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class TunerFretsDisplay : MonoBehaviour
{
    [Header("Hierarchy")]
    [SerializeField] Transform stringSpriteRenderer;
    [SerializeField] Transform stringParentObject;
    [SerializeField] TextMeshPro chordNameText;
    [SerializeField] Transform textName;
    [SerializeField] Transform textNameParent;
    Tuning currentTuning;

    /// <summary>
    /// Colours for strings and labels that are not highlighted.
    /// </summary>
    private static readonly Color DefaultStringColor = new Color(0f, 0f, 0f, 0.15686275f);
    private static readonly Color DefaultStringNameColor = new Color(0.61960787f, 0.7058824f, 0.8392157f);

    //Strings Color
    List<Transform> instrumentStrings;
    List<Transform> stringNames;

    const float MultiplierPosXUkulelePosition = 0.66f;
    const float MultiplierPosXGuitarPosition = 0.4f;

    const float FirstStringXPosition = -1f;


    public void SetupStringsOnly() 
    {
        // Rebuilds everything on each call; existing children of both parents are destroyed first,
        // so repeated calls do not duplicate strings.
        currentTuning = Tuning.GuitarStandardE();

        instrumentStrings = new List<Transform>();

        float multiplierPosX = MultiplierPosXGuitarPosition;
        float currentPosX = FirstStringXPosition;

        stringParentObject.DestroyAllChildren();
        textNameParent.DestroyAllChildren();

        for (int i = 0; i < currentTuning.Semitones.Length; i++)
        {
            Transform instGO = Instantiate(stringSpriteRenderer, stringParentObject);
            instGO.localPosition = new Vector3(currentPosX, 0f, 0f);
            instGO.GetComponent<SpriteRenderer>().color = DefaultStringColor;

            // Strings are spaced 0.4 apart from x = -1, so six strings sit at -1, -0.6, -0.2, 0.2,
            // 0.6 and 1.0.
            currentPosX += multiplierPosX;

            instrumentStrings.Add(instGO);
        }

        stringNames = new List<Transform>();

        for (int i = 0; i < currentTuning.Semitones.Length; i++)
        {
            Transform instNameGO = Instantiate(textName, textNameParent);
            // Labels use the open-string semitone cast to NoteType; they are created in the same
            // order as the strings, so index i matches in both lists.
            instNameGO.GetComponent<TextMeshPro>().text = ((NoteType)currentTuning.Semitones[i]).ToName();
            stringNames.Add(instNameGO);
        }
    }

    /// <summary>
    /// The current string and its label take the main chord colour and tween to 1.2 scale over 0.2
    /// s; all others fall back to the defaults at 0.8 scale.
    /// </summary>
    public void UpdateCurrentString(int currentStringIndex) 
    {
        MusicUtils.ConvertSemitoneToStepAndAlter(GetSemitoneFromFret(currentTuning, 0, currentStringIndex), out StepType type, out int alter, true);

        ChordBuildingColors.GetMainChordColors(type, alter, out Color main, out Color grad);

        for (int i = 0; i < currentTuning.Semitones.Length; i++)
        {
            if (i == currentStringIndex)
            {
                instrumentStrings[i].GetComponent<SpriteRenderer>().color = main;
                stringNames[i].GetComponent<TextMeshPro>().color = main;
                stringNames[i].transform.DOScale(new Vector3(1.2f, 1.2f, 1), 0.2f);
            }
            else 
            {
                instrumentStrings[i].GetComponent<SpriteRenderer>().color = DefaultStringColor;
                stringNames[i].GetComponent<TextMeshPro>().color = DefaultStringNameColor;
                stringNames[i].transform.DOScale(new Vector3(0.8f, 0.8f, 1), 0.2f);
            }
        }
    }

    /// <summary>
    /// Gives every string its own colour at normal scale.
    /// </summary>
    public void LightUpAllStrings()
    {
        for (int i = 0; i < currentTuning.Semitones.Length; i++)
        {
            MusicUtils.ConvertSemitoneToStepAndAlter(GetSemitoneFromFret(currentTuning, 0, i), out StepType type, out int alter, true);

            ChordBuildingColors.GetMainChordColors(type, alter, out Color main, out Color grad);

            instrumentStrings[i].GetComponent<SpriteRenderer>().color = main;
            stringNames[i].GetComponent<TextMeshPro>().color = main;
            stringNames[i].transform.DOScale(new Vector3(1, 1, 1), 0.1f);
        }
    }

    /// <summary>
    /// Pitch class at a fret: the open-string semitone plus the fret, wrapped to 0–11. For example,
    /// 11 at fret 1 gives 0.
    /// </summary>
    private int GetSemitoneFromFret(Tuning tuning, int fretIndex, int stringIndex) 
    {
        return (tuning.Semitones[stringIndex] + fretIndex) % 12;
    }
}
