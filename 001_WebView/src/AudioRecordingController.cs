/*
 * Records what the scene's AudioListener plays and saves it as an MP3 or WAV file. StartRecording
 * attaches an AudioListenerSamplesReader to the listener's object and lowers the listener volume.
 * Each buffer that reader delivers is copied into audioListenerSamples, reusing arrays left over
 * from the previous recording. Export asks for a path, joins all chunks, trims silence at both
 * ends, converts to 16-bit PCM and writes it through the MP3 encoder or SavWav. StopRecording
 * removes the reader and sets the volume back to 1.
 */
using UnityEngine;
using System.IO;
using GroovyCodecs.Mp3;
using GroovyCodecs.Types;
using System.Collections.Generic;
using System;
using SFB;

public class AudioRecordingController : MonoBehaviour
{
    private GameObject audioListenerGO;
    private AudioListenerSamplesReader samplesReader;
    /// <summary>
    /// Captured chunks in arrival order; each is a copy of one callback buffer, with channels
    /// interleaved.
    /// </summary>
    private List<float[]> audioListenerSamples = new List<float[]>();
    /// <summary>
    /// Arrays from an earlier recording, which the sample callback takes before allocating new
    /// ones.
    /// </summary>
    private List<float[]> floatArraysPool = new List<float[]>();


    void Awake(){
        // An AudioListener must exist in the scene at Awake, otherwise FindObjectOfType returns
        // null and the property access throws.
        audioListenerGO = GameObject.FindObjectOfType<AudioListener>().gameObject;
    }

    public void StartRecording(){
        // Moves every chunk from the last recording into the pool, so the new recording starts
        // empty and its callbacks can reuse those arrays.
        while(audioListenerSamples.Count > 0){
            floatArraysPool.Add(audioListenerSamples[audioListenerSamples.Count - 1]);
            audioListenerSamples.RemoveAt(audioListenerSamples.Count - 1);
        }


        AudioListener.volume = 0.25f;
        // Adding the component starts OnAudioFilterRead calls; the reader drops buffers until the
        // handler on the next line is set.
        samplesReader = audioListenerGO.AddComponent<AudioListenerSamplesReader>();
        samplesReader.OnAudioSamplesReceived = onAudioListenerSamplesRead;
    }

    public void StopRecording(){
        if(samplesReader!=null){
            // Clearing the callback first stops buffers being appended while Destroy waits for the
            // end of the frame.
            samplesReader.OnAudioSamplesReceived = null;
            Destroy(samplesReader);
            samplesReader = null;
        }

        AudioListener.volume = 1f;
    }

    public void Cleanup(){
    }

    public void Export(){
        try{
            string suggestedFileName = generateDefaultFileNameWithoutExtension();
            // Null means the user cancelled the dialog, and nothing is written.
            string path = getSavePath_StandaloneFileBrowser(suggestedFileName);

            if( path != null) {
                byte[] audioListenerBytes = convertSamplesToBytes(audioListenerSamples);

                // Always mp3 or wav, compared case-sensitively. For example "song" gives "wav" and
                // becomes "song.wav", and "song.MP3" also gives "wav" and becomes "song.MP3.wav".
                string extension = getExtensionFromFilePath(path);
                if( ! path.EndsWith("."+extension, StringComparison.OrdinalIgnoreCase)){
                    path = path + "." + extension;
                }

                using(FileStream fileStream = new FileStream(path, FileMode.Create)){
                    // The data is always written as 2 channels at the output sample rate.
                    writeAudioStreamWithExtension(fileStream, extension, audioListenerBytes, 2, AudioSettings.outputSampleRate);
                }
                Debug.Log("audio saved to: " + path);

                InformationDialog.Create(Language.Get("export-finished"), null, null, true);
                }
        }catch(Exception e){
            // Any failure, including file errors, is logged and reported to the user through a
            // dialog.
            Debug.LogException(e);
            InformationDialog.Create(Language.Get("export-failed"), null, null, true); 
        }
    }

    private static string generateDefaultFileNameWithoutExtension()
    {
        const string compositionPlaceholder = "composition";
        string dateTimeFileName = DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss");
        return string.Format("{0} ({1})", Language.Get(compositionPlaceholder), dateTimeFileName);
    }

    private static string getSavePath_StandaloneFileBrowser(string suggestedFileName){
        string[] audioFileTypes = new string[] {"mp3", "wav" };

        SFB.ExtensionFilter[] filters = new SFB.ExtensionFilter[audioFileTypes.Length];
        for(int i = 0; i < audioFileTypes.Length; i++){
            filters[i] = new SFB.ExtensionFilter(Language.Get(audioFileTypes[i]) + " ", new string[] { audioFileTypes[i] });
        }

        var path = StandaloneFileBrowser.SaveFilePanel(Language.Get("title-export-file"), string.Empty, suggestedFileName, filters);
        // An empty path from the panel means it was cancelled; Export checks for the null returned
        // here.
        if ( path.Length == 0) return null;

        return path;
    }

    private static byte[] convertSamplesToBytes(List<float[]> audioListenerSamples){
        // Pipeline: join chunks, cut silence at both ends, then convert to PCM bytes.
        float[] samples = getSamplesArray(audioListenerSamples);
        samples = trimSilence(samples, 0f);

        return convertSamplesToBytes(samples);
    }

    private static string getExtensionFromFilePath(string filePath)
    {
        string extension = Path.GetExtension(filePath);
        // Drops the leading dot that Path.GetExtension includes.
        if(!string.IsNullOrEmpty(extension)) extension = extension.Substring(1);

        if(extension != "mp3" && extension != "wav"){
            extension = "wav";
        }
        return extension;
    }

    /// <summary>
    /// Concatenates the chunks in order. The target starts zeroed and each slot is written once, so
    /// += acts as plain assignment.
    /// </summary>
    private static float[] getSamplesArray(List<float[]> audioListenerSamples){
        int listSize = 0;
        for(int i = 0;i<audioListenerSamples.Count;i++){
            listSize += audioListenerSamples[i].Length;
        }
        float[] resultArray = new float[listSize];
        int currentIndex = 0;

        foreach(float[] listArray in audioListenerSamples) {
            for(int i = 0;i<listArray.Length;i++){
                resultArray[currentIndex + i] += listArray[i];
            }
            currentIndex += listArray.Length;
        }
        return resultArray;
    }

    private static void writeAudioStreamWithExtension(Stream stream, string extension, byte[] samplesAsBytes, int nChannels, int sampleRate){
        if(extension.Equals("mp3", StringComparison.OrdinalIgnoreCase)){
            AudioFormat fmt = new AudioFormat
            {
                BitsPerSample = 16,
                BlockAlign = (short)(1 * 2 * 16 / 8),
                Channels = (short)nChannels,

                SampleRate = sampleRate,
                IsFloatingPoint = false,
            };
            // The output buffer is as large as the PCM input, which is enough room because the
            // encoded MP3 is smaller at 160 kbps, plus LAME's 7200 bytes for the flushed last frame.
            byte[] buffer = new byte[samplesAsBytes.Length + 7200];
                
            bool jointStereo = false;
            int quality = -1;
            int bitRate = 160;
            int vbr = 1;

            Mp3Encoder e = new Mp3Encoder(fmt, bitRate, quality, vbr, jointStereo);
            // Encodes the whole PCM input in one call and writes it before EncodeFlush, because
            // the flush reuses the buffer from index 0.
            int bytesLength = e.EncodeBuffer(samplesAsBytes, 0, samplesAsBytes.Length, buffer);
            stream.Write(buffer, 0, bytesLength);
            bytesLength = e.EncodeFlush(buffer);
            e.Close();

            stream.Write(buffer, 0, bytesLength);

        }else if(extension.Equals("wav", StringComparison.OrdinalIgnoreCase)){
            // WAV output gets the same channel count and sample rate as the MP3 path.
            SavWav.Save(stream, sampleRate, nChannels, samplesAsBytes);
        }
    }

    private static byte[] convertSamplesToBytes(float[] samples){
        // Two bytes per sample for 16-bit PCM.
        byte[] bytes = new byte[samples.Length*2];
        for(int i = 0;i<samples.Length;i++){
            // Scales from the -1..1 float range to short. For example 0.5 becomes 16383 after the
            // cast truncates 16383.5.
            short tempShot = (short)(samples[i] * short.MaxValue);     
            int byteArrayIndex = i * 2;
            // Little-endian order, low byte first. For example 16383 (0x3FFF) is stored as 0xFF,
            // then 0x3F.
            bytes[byteArrayIndex    ] = (byte)(tempShot & 0xff);
            bytes[byteArrayIndex + 1] = (byte)((tempShot >> 8) & 0xff);
        }
        return bytes;
    }

    /// <summary>
    /// With threshold 0, any nonzero sample counts as sound. An empty input returns an empty array,
    /// and all-silent input returns one sample, because first is reset to 0 and last stops at 0.
    /// </summary>
    private static float[] trimSilence(float[] samples, float threshold = 0f){
        int firstNonSilenceIndex = 0;
        for(;firstNonSilenceIndex<samples.Length;firstNonSilenceIndex++){
            float currentSample = samples[firstNonSilenceIndex];
            if(currentSample>threshold || -currentSample>threshold) {
                break;
            }
        }
        //make even - we cant trim sample(because stereo)
        if( firstNonSilenceIndex%2 != 0)
        {
            firstNonSilenceIndex--;
        }

        // Scans backwards to the last sample that counts as sound, stopping at index 0.
        int lastNonSilenceIndex = samples.Length-1;
        for(;lastNonSilenceIndex>0;lastNonSilenceIndex--){
            float currentSample = samples[lastNonSilenceIndex];
            if(currentSample>threshold || -currentSample>threshold) {
                break;
            }
        }
        if (firstNonSilenceIndex > lastNonSilenceIndex) firstNonSilenceIndex = 0;
        // For example, 10 samples with sound from index 3 to 6 give first 2 (made even) and last
        // 6, so 5 samples are kept.
        int trimmedSamplesSize = 1 + lastNonSilenceIndex - firstNonSilenceIndex;
        float[] trimmedSamples = new float[trimmedSamplesSize];
        try{
        Array.Copy(samples, firstNonSilenceIndex, trimmedSamples, 0, trimmedSamplesSize);
        }catch(Exception e){
            Debug.LogError("samples.Length: "+ samples.Length);
            Debug.LogError("firstNonSilenceIndex: "+ firstNonSilenceIndex);
            Debug.LogError("lastNonSilenceIndex: "+ lastNonSilenceIndex);
            Debug.LogError("trimmedSamplesSize: "+ trimmedSamplesSize);
            Debug.LogError("----------------------");
            throw e;
        }
        return trimmedSamples;
    }

    /// <summary>
    /// Called from the audio callback. The incoming array is copied rather than stored, into a
    /// pooled array taken from the list's end when one is available.
    /// </summary>
    private void onAudioListenerSamplesRead(float[] readSamples, int nChannels){
        float[] samples;
        if(floatArraysPool.Count > 0){
            samples = floatArraysPool[floatArraysPool.Count - 1];
            floatArraysPool.RemoveAt(floatArraysPool.Count - 1);
        }else{
            samples = new float[readSamples.Length];
        }

        Array.Copy(readSamples, samples, readSamples.Length);
        audioListenerSamples.Add(samples);
    }
}
