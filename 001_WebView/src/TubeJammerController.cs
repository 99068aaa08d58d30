using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using CGTespy.UI;

public class TubeJammerController : MonoBehaviour
{
    [SerializeField]
    public AudioSource AudioSource;

    /// <summary>
    /// This instance field shares its type's name, so static members are reached as
    /// global::InternetConnectionCheck.
    /// </summary>
    [SerializeField]
    private InternetConnectionCheck InternetConnectionCheck;

    [SerializeField]
    private AudioClip[] NoteSounds;

    [SerializeField]
    private GameObject[] Keys;

    [SerializeField]
    private GameObject fullscreenButton;

    [SerializeField]
    string[] hintList;

    [SerializeField]
    private GameObject hint;

    [SerializeField]
    private Text hintText;

    /// <summary>
    /// Index of the hint being shown; starts at 0.
    /// </summary>
    private int hintCounter;

    [SerializeField]
    private RectTransform dialogBase;
    [SerializeField]
    private Button buttonMoveWindow;
    private bool windowDefaultPosition = true;

    void Start()
    {

        StartCoroutine(InternetConnectionCheck.CheckInternetAccess());
        fullscreenButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            Application.OpenURL("http://tools.example/tubejammer/");
        });

        // Overwrites the first three inspector entries, so hintList needs at least three.
        hintList[0] = Language.Get("tube-jammer-tip1");
        hintList[1] = Language.Get("tube-jammer-tip2");
        hintList[2] = Language.Get("tube-jammer-tip3");

        StartCoroutine(HintScroller());

        SoundProfileController.CheckSoundProfileState();

        buttonMoveWindow.onClick.AddListener(() =>
        {
            buttonMoveWindow.GetComponent<RectTransform>().Rotate(0f, 0f, 180f);

            if (windowDefaultPosition)
            {
                dialogBase.ApplyAnchorPreset(TextAnchor.LowerCenter);
                dialogBase.anchoredPosition = new Vector2(dialogBase.anchoredPosition.x, 435);
            }
            else
            {
                dialogBase.ApplyAnchorPreset(TextAnchor.MiddleCenter);
                dialogBase.anchoredPosition = new Vector2(dialogBase.anchoredPosition.x, -0);
            }
            windowDefaultPosition = !windowDefaultPosition;
        });

    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            AudioSource.PlayOneShot(NoteSounds[0]);
            AnimateKey(Keys[0]);
        }
        if (Input.GetKeyDown(KeyCode.W))
        {
            AudioSource.PlayOneShot(NoteSounds[1]);
            AnimateKey(Keys[1]);
        }
        if (Input.GetKeyDown(KeyCode.E))
        {
            AudioSource.PlayOneShot(NoteSounds[2]);
            AnimateKey(Keys[2]);
        }
        if (Input.GetKeyDown(KeyCode.R))
        {
            AudioSource.PlayOneShot(NoteSounds[3]);
            AnimateKey(Keys[3]);
        }
        if (Input.GetKeyDown(KeyCode.T))
        {
            AudioSource.PlayOneShot(NoteSounds[4]);
            AnimateKey(Keys[4]);
        }
        if (Input.GetKeyDown(KeyCode.Y))
        {
            AudioSource.PlayOneShot(NoteSounds[5]);
            AnimateKey(Keys[5]);
        }
        if (Input.GetKeyDown(KeyCode.U))
        {
            AudioSource.PlayOneShot(NoteSounds[6]);
            AnimateKey(Keys[6]);
        }
        if (Input.GetKeyDown(KeyCode.I))
        {
            AudioSource.PlayOneShot(NoteSounds[7]);
            AnimateKey(Keys[7]);
        }
    }

    public void PlayKeySoundOnClickEvent(AudioClip KeyToPlay)
    {
        AudioSource.PlayOneShot(KeyToPlay);
    }

    public void PlayKeySoundOnOverEvent(AudioClip KeyToPlay)
    {
        // Plays only while the left button is held, so dragging across the keys sounds each one
        // the pointer enters.
        if (Input.GetMouseButton(0))
        {
            AudioSource.PlayOneShot(KeyToPlay);
        }
    }

    private void AnimateKey(GameObject keyToAnimate)
    {
        // A negative punch briefly shrinks the key.
        keyToAnimate.transform.DOPunchScale(new Vector2(-0.02f, -0.02f), 0.2f, 0, 1);
    }

    private System.Collections.IEnumerator HintScroller()
    {
        // Checked once per cycle, so the loop runs as long as this object stays active.
        while (gameObject.activeSelf)
        {
            hint.SetActive(true);
            hintText.text = hintList[hintCounter];
            // Hint 1 comes with a pulse of the fullscreen button, but only when online.
            if (hintCounter == 1)
            {
                if (global::InternetConnectionCheck.isInternetAvailable)
                {
                    fullscreenButton.transform.DOPunchScale(new Vector2(-0.3f, -0.3f), 4f, 5, 2);
                }
            }
            yield return new WaitForSeconds(5);
            // Wraps to 0 after the last hint. With three hints and no connection, the order is 0,
            // 2, 0, 2.
            if (hintCounter < hintList.Length -1)
            {
                hintCounter++;
            }
            else
            {
                hintCounter = 0;
            }
            if (hintCounter == 1 & !global::InternetConnectionCheck.isInternetAvailable)
            {
                hintCounter = 2;
            }
            // Hidden only momentarily, since the next loop pass shows the hint again in the same
            // frame.
            hint.SetActive(false);
        }
    }

}
