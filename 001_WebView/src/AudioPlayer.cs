using UnityEngine;

/// <summary>
/// The recorder panel's player object (AudioRecorderController holds it); each recording row
/// plays its own file through AudioFileController, so nothing is called on it.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
}
