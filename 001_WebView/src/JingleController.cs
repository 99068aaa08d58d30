/*
 * Plays along with a jingle by briefly punching the scale of named scene objects, in three pairs
 * at fixed playback times, and removes itself once the audio stops. It survives scene loads and is
 * re-parented under the Controller object on Start.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class JingleController : MonoBehaviour
{
    [SerializeField] private AudioSource audioSource;
    private bool playedFirst;
    private bool playedSecond;
    private bool playedThird;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        gameObject.transform.SetParent(GameObject.Find("Controller").transform);
    }

    void Update()
    {
        // Destroy takes effect at the end of the frame, so the checks below still run this frame.
        if (!audioSource.isPlaying)
        {
            Destroy(gameObject);
        }

        // Each flag makes its pair fire only once. With the 0.1 s mark, a frame at 0.12 s triggers
        // it and later frames skip it.
        if (audioSource.time >= 0.1f && !playedFirst)
        {
            playedFirst = true;
            GameObject.Find("A").transform.DOPunchScale(new Vector3(-0.05f, -0.05f, -0.05f), 0.2f);
            GameObject.Find("C2").transform.DOPunchScale(new Vector3(-0.05f, -0.05f, -0.05f), 0.2f);
        }

        if (audioSource.time >= 1.45f && !playedSecond)
        {
            playedSecond = true;
            GameObject.Find("G").transform.DOPunchScale(new Vector3(-0.05f, -0.05f, -0.05f), 0.2f);
            GameObject.Find("B").transform.DOPunchScale(new Vector3(-0.05f, -0.05f, -0.05f), 0.2f);
        }

        if (audioSource.time >= 2.85f && !playedThird)
        {
            playedThird = true;
            GameObject.Find("C").transform.DOPunchScale(new Vector3(-0.05f, -0.05f, -0.05f), 0.2f);
            GameObject.Find("E").transform.DOPunchScale(new Vector3(-0.05f, -0.05f, -0.05f), 0.2f);
        }
    }
}
