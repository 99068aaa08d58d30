/*
 * Holds inspector-set events for the start of a screenshot run, the end of it and the moment
 * before each shot, plus the number of frames to wait between shots.
 */
using UnityEngine;
using UnityEngine.Events;

public class ScreenshotTaker : MonoBehaviour {
    [SerializeField]
    private UnityEvent OnStartScreenshots;
    [SerializeField]
    private UnityEvent OnEndScreenshots;
    [SerializeField]
    private UnityEvent OnBeforeScreenshot;
    [Tooltip("Number of frames to wait between each screenshot")]
    [SerializeField]
    private int numFramesToWait = 4;
}
