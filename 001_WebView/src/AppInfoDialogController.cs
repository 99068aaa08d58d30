/*
 * Drives the trailer panel of the app-info dialog: Start picks a trailer URL and localized
 * description from the shown app name, clears the player image, starts an internet check, loads
 * the video at 0.65 volume and wires a play/pause toggle. Setup subscribes to the player's
 * buffering and loaded events, which show and hide a loading image that Update spins while active,
 * and shows a per-app thumbnail from Resources until playback starts. ShowButton and HideButton
 * change the play button only while the video is playing and the check reports internet.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Text.RegularExpressions;
using UnityEngine.Video;
using static InternetConnectionCheck;

public class AppInfoDialogController : MonoBehaviour
{
    /// <summary>
    /// Each pattern captures everything after "/watch?v=" or "youtu.be/"; for
    /// ".../watch?v=abc123&amp;t=5" the greedy group takes "abc123&amp;t=5", trailing parameters
    /// included.
    /// </summary>
    private static readonly Regex[] VideoIdPatterns = new[]
    {
        new Regex(@"/watch\?v=(.+)"),
        new Regex(@"youtu\.be/(.+)")
    };

    public string youtubeUrl;
    [SerializeField] private TextMeshProUGUI appNameText;
    [SerializeField] private InternetConnectionCheck InternetConnectionCheck;

    [Header("YouTube")]
    [SerializeField] private Button videoPlayButton; 
    [SerializeField] private Sprite videoPlayButtonPlaySprite;
    [SerializeField] private Sprite videoPlayButtonPauseSprite;
    [SerializeField] private YouTubePlayer youtubePlayer;
    [SerializeField] private VideoPlayer videoPlayer;
    [SerializeField] public Image loadingImage;
    [SerializeField] private RawImage trailerThumbnail;
    [SerializeField] private Image trailerThumbnailAlternative;
    [SerializeField] private TextMeshProUGUI appDescriptionText;
    private Image trailerImage;
    /// <summary>
    /// Toggled by the play button and read by ShowButton and HideButton.
    /// </summary>
    private bool isVideoPlaying;

    private void Start()
    {
        // make sure wom clicking blocker is hidden
        GameObject.Find("Wom Click Blocker").SetActive(false);

        // Exact match on the display text; an unknown name leaves youtubeUrl at its serialized
        // value and the description unchanged.
        switch (appNameText.text)
        {
            case "Baby Composer":
                youtubeUrl = "https://studio.example/redirect/product-trailer-baby-composer";
                appDescriptionText.text = Language.Get("bc-description");
                break;
            case "Rhythmic Village":
                youtubeUrl = "https://studio.example/redirect/product-trailer-rhythmic-village";
                appDescriptionText.text = Language.Get("rv-description");
                break;
            case "Flute Master":
                youtubeUrl = "https://studio.example/redirect/product-trailer-flute-master";
                appDescriptionText.text = Language.Get("fm-description");
                break;
            case "Hello Music":
                youtubeUrl = "https://studio.example/redirect/product-trailer-hello-music";
                appDescriptionText.text = Language.Get("hm-description");
                break;
            case "Cornelius Composer":
                youtubeUrl = "https://studio.example/redirect/product-trailer-cornelius-composer";
                appDescriptionText.text = Language.Get("cc-description");
                break;
            case "Harmony City":
                youtubeUrl = "https://www.studio.example/video/hc-trailer";
                appDescriptionText.text = Language.Get("hc-description");
                break;
            case "Astro Whacker":
                youtubeUrl = "https://studio.example/redirect/product-trailer-astro-whacker";
                appDescriptionText.text = Language.Get("aw-description");
                break;
            default:
                break;
        }

        // clear youtube image
        youtubePlayer.ClearVideoImage();

        // check internet access
        StartCoroutine(InternetConnectionCheck.CheckInternetAccess());

        // load & cue video (via url)
        youtubePlayer.LoadVideo(youtubeUrl);

        // set volume
        youtubePlayer.SetVolume(0.65f);

        // make sure video is paused at start
        videoPlayer.Pause();

        // button inputs
        videoPlayButton.onClick.AddListener(() =>
        {
            // Pausing swaps in the play sprite and keeps the button visible; playing swaps in the
            // pause sprite but hides the button and thumbnail, so the button returns only through
            // ShowButton or HideLoadingImage.
            if (isVideoPlaying == true)
            {
                videoPlayer.Pause();
                isVideoPlaying = false;
                videoPlayButton.GetComponent<Image>().sprite = videoPlayButtonPlaySprite;
            }
            else
            {
                videoPlayer.Play();
                isVideoPlaying = true;
                videoPlayButton.GetComponent<Image>().sprite = videoPlayButtonPauseSprite;
                videoPlayButton.gameObject.SetActive(false);
                trailerThumbnailAlternative.gameObject.SetActive(false);
            }
        });

        Setup();
    }

    private void Update()
    {
        if (loadingImage.gameObject.activeSelf == true)
        {
            // Turns -150 degrees per second about the z axis, scaled by deltaTime so the speed
            // does not depend on frame rate.
            loadingImage.transform.Rotate(new Vector3(0f, 0f, -150f) * Time.deltaTime);
        }
    }

    /// <summary>
    /// Marked async but contains no await, so it runs to completion synchronously inside Start.
    /// </summary>
    async void Setup()
    {
        youtubePlayer.OnBufferingStateChanged += (isBuffering) =>
        {
            loadingImage.gameObject.SetActive(isBuffering);
        };

        youtubePlayer.OnVideoLoaded += HideLoadingImage;

        trailerThumbnailAlternative.gameObject.SetActive(true);
        // The path uses the display name directly, so a sprite with exactly that name must exist
        // under Trailer Thumbnails; when none exists Load returns null and the sprite is left
        // null.
        trailerThumbnailAlternative.sprite = Resources.Load<Sprite>("Trailer Thumbnails/" + appNameText.text);
        
    }

    /// <summary>
    /// Runs when the player reports the video loaded: swaps the loading image for the play button.
    /// </summary>
    private void HideLoadingImage()
    {
        loadingImage.gameObject.SetActive(false);
        videoPlayButton.gameObject.SetActive(true);
    }

    public void ShowButton()
    {
        // Both conditions must hold; when the video is paused or internet is unavailable the
        // button keeps whatever state it already has.
        if (InternetConnectionCheck.isInternetAvailable && isVideoPlaying == true)
        {
            videoPlayButton.gameObject.SetActive(true);
        }
    }

    public void HideButton()
    {
        if (InternetConnectionCheck.isInternetAvailable && isVideoPlaying == true) {
            videoPlayButton.gameObject.SetActive(false);
        }
    }
}
