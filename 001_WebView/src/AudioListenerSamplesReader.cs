/*
 * Forwards each audio buffer Unity passes to OnAudioFilterRead to the callback, if one is set.
 */
using UnityEngine;

public class AudioListenerSamplesReader : MonoBehaviour
{
    public System.Action<float[], int> OnAudioSamplesReceived;

    void OnAudioFilterRead(float[] samples, int channels){
        if( OnAudioSamplesReceived == null) return;

        OnAudioSamplesReceived(samples, channels); 
    }
}
