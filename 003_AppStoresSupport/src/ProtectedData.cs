/*
 * Exposes inspector-set values (a key string, two web server URLs and two trial durations) through
 * static properties that read from the first instance to run Awake. Reading any property before
 * that Awake throws, because instance is still null. Later instances only log an error and are
 * ignored.
 */
using UnityEngine;

public class ProtectedData : MonoBehaviour
{
    private static ProtectedData instance;

    [SerializeField] private string userdataXorKey;

    [SerializeField] private string webserverCheckURL;

    [SerializeField] private string webserverConfirmURL;

    [SerializeField] private float trialDurationInSeconds = 15 * 60;

    [SerializeField] private float trialRealtimeDurationInHours = 72;

    public static string UserdataXorKey {
        get { return instance.userdataXorKey; }
    }
    public static string WebserverCheckURL {
        get { return instance.webserverCheckURL; }
    }
    public static string WebserverConfirmURL {
        get { return instance.webserverConfirmURL; }
    }
    public static float TrialDuration {
        get { return instance.trialDurationInSeconds; }
    }
    public static float TrialRealtimeDuration {
        // Converts hours to seconds: the default of 72 hours gives 259200.
        get { return instance.trialRealtimeDurationInHours * 60f * 60f; }
    }

    private void Awake() {
        if (instance == null) {
            instance = this;
        } else {
            Debug.LogError("ProtectedData already has an instance");
        }
    }
}
