/*
 * Drives one falling note, which slides down and spins each physics step while a song plays or
 * seeks, unless its name starts with "Ref". On entering colliders it reads its number from its
 * name, marks itself on time in GameConfig.hitOnTime at the play collider, and passes its numbers
 * to a tube's TubeHit. Outside game mode, touching a tube plays the hit effect and destroys the
 * note; in game mode, leaving colliders schedules the destruction.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;



public class NoteController : MonoBehaviour
{
    /// <summary>
    /// Replaced in Start by the AudioSource on the object named "Controller".
    /// </summary>
    [SerializeField]
    public AudioSource AudioSource;
    
    [SerializeField]
    AudioClip[] bassNoteSounds;
    [SerializeField]
    AudioClip[] altoNoteSounds;
    [SerializeField]
    AudioClip[] sopranoNoteSounds;

    [SerializeField]
    Image noteImage;
    [SerializeField]
    Sprite octaveUp;
    [SerializeField]
    Sprite octaveDown;
    [SerializeField]
    Image imageOctave;
    [SerializeField]
    ParticleSystem particleObj;
    [SerializeField]
    GameObject noteName;
    [SerializeField]
    Image imageNoteBase;
    [SerializeField]
    Image imageNoteGlow;
    [SerializeField]
    GameObject pointsObj;

    /// <summary>
    /// Start sets 2 and 175, giving a fall speed of 350 units per second.
    /// </summary>
    float moveSpeed;
    float speedMultiplier;
    /// <summary>
    /// Set when HitParticle awards points in game mode; after that the note stops marking itself on
    /// time or updating TubeHit.
    /// </summary>
    public bool played;
    int noteNum;
    bool enteredTube;
    public int midiNoteNum;




    // Start is called before the first frame update
    void Start()
    {
        moveSpeed = 2f;
        speedMultiplier = 175f;
        AudioSource = GameObject.Find("Controller").GetComponent<AudioSource>();
    }

    void FixedUpdate()
    {
        if (!gameObject.name.StartsWith("Ref"))
        {
            if (AppConfig.isSongPlaying || AppConfig.isSongSeeking)
            {
                // Time.deltaTime is the fixed step here, so at 0.02 s the note drops 7 units.
                transform.position += Vector3.down * Time.deltaTime * speedMultiplier * moveSpeed;
                imageNoteBase.transform.Rotate(new Vector3(0f, 0f, -90f * Time.deltaTime));
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.name == "Play Collider")
        {
            // All digits in the name are joined, so "Note12(Clone)" gives 12 but "Note12 (1)"
            // gives 121; a name with no digit makes int.Parse throw.
            noteNum = int.Parse(Regex.Replace(gameObject.name, "[^0-9]", ""));

            if (AppConfig.gameMode)
            {
                // Stays true until the note leaves a tube.
                if(!played)
                    GameConfig.hitOnTime[noteNum] = true;
            }
        }

        // Any other collider is taken as a tube and must carry a TubeHit.
        if (!gameObject.name.StartsWith("Ref") && !collider.name.StartsWith("Ref") && !collider.name.StartsWith("Note") && collider.name != "Play Collider")
        {
            if (!played)
            {
                noteNum = int.Parse(Regex.Replace(gameObject.name, "[^0-9]", ""));
                collider.gameObject.GetComponent<TubeHit>().currentNote = noteNum;
                collider.gameObject.GetComponent<TubeHit>().midiNoteNumber = midiNoteNum;
            }
        }

        if (!AppConfig.gameMode)
        {

            if (collider.tag == "TubeButton")
            {
                StartCoroutine(AnimateAndDestroy(collider.gameObject, noteNum));
            }
        }
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        if(AppConfig.gameMode)
        {
            if (!gameObject.name.StartsWith("Ref") && !collider.name.StartsWith("Ref") && !collider.name.StartsWith("Note"))
            {
                // In game mode, leaving any collider that is not a note or a Ref object schedules
                // destruction 2 s later; the first tube left cancels its own.
                Coroutine animateAndDestroy = StartCoroutine(AnimateAndDestroy(collider.gameObject, noteNum));

                if (collider.tag == "TubeButton")
                {
                    if (!enteredTube)
                    {
                        enteredTube = true;
                        StopCoroutine(animateAndDestroy);
                    }

                    GameConfig.hitOnTime[noteNum] = false;
                }
            }
        }
    }

    /// <summary>
    /// Outside game mode the hit runs at 0.25 s and destruction at 2.25 s; in game mode destruction
    /// comes at 2 s.
    /// </summary>
    IEnumerator AnimateAndDestroy(GameObject tubeObj, int noteNum)
    {
        if (!AppConfig.gameMode)
        {
            yield return new WaitForSeconds(0.25f);
            HitParticle(tubeObj);
            FadeOutNote();
        }

        yield return new WaitForSeconds(2f);
        Destroy(this.gameObject);
    }

    void TubeShake(GameObject tubeObj)
    {
        // Killing running tweens first stops rapid hits from stacking effects on the tube.
        tubeObj.gameObject.transform.DOKill();
        tubeObj.gameObject.transform.DORestart();
        // Squeezes y by 0.01 for 0.1 s, then shakes for 0.2 s at strength 10, fading out.
        tubeObj.gameObject.transform.DOPunchScale(new Vector3(-0f, -0.01f, 0f), 0.1f, 10, 1f);
        tubeObj.gameObject.transform.DOShakePosition(0.2f, 10f, 50, 90f, false, true);
    }

    public void HitParticle(GameObject tubeObj)
    {
        TubeShake(tubeObj);
        FadeOutNote();

        particleObj.gameObject.SetActive(true);
        Color32 particleColor = tubeObj.transform.GetChild(0).GetComponent<Image>().color;
        particleColor.a = 100;

        var col = particleObj.colorOverLifetime;
        Gradient gradient = new Gradient();
        gradient.SetKeys(new GradientColorKey[] 
        { 
            new GradientColorKey(particleColor, 0.0f),
            new GradientColorKey(Color.white, 0.65f) 
        },
        new GradientAlphaKey[]
        {
            new GradientAlphaKey(1.0f, 0f),
            new GradientAlphaKey(1.0f, 0f)
        });

        col.color = gradient;

        var settingsModule = particleObj.main;

        particleObj.Play();

        if (AppConfig.gameMode && !played)
        {
            played = true;
            // Parented to the tube; FadePoints raises, fades and destroys it over 0.75 s.
            var movePointsObj = Instantiate(pointsObj, new Vector3(tubeObj.transform.position.x, tubeObj.transform.position.y + 842, 0), transform.rotation, tubeObj.transform);
            IEnumerator fadePoints = FadePoints(movePointsObj);
            StartCoroutine(fadePoints);
        }
    }

    IEnumerator FadePoints(GameObject pointsObj)
    {
        pointsObj.transform.DOLocalMoveY(950f, 0.75f, false);
        pointsObj.GetComponent<TextMeshProUGUI>().DOFade(0f, 0.75f);

        yield return new WaitForSeconds(0.75f);
        Destroy(pointsObj);
    }

    void FadeOutNote()
    {
        // The root image fades in 0.05 s, the others in 0.15 s; the name label hides at once.
        gameObject.GetComponent<Image>().DOFade(0f, 0.05f);
        imageNoteBase.DOFade(0f, 0.15f);
        imageNoteGlow.DOFade(0f, 0.15f);
        noteName.SetActive(false);
        gameObject.transform.GetChild(0).GetComponent<Image>().DOFade(0f, 0.15f);
    }
}
