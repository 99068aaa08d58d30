using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The Muji app's microphone: one MicrophoneManager kept across scenes on the default device, and
/// the loudness and beats of its latest samples. Loudness is in dB (about -90 for silence to -40
/// for loud), raised or lowered by the microphone sensitivity of the user's instrument; a beat is a
/// sudden rise of loudness above its recent average.
/// </summary>
public static class MicrophoneController
{
	private const float MinAmplitude = -90f;

	/// <summary>
	/// Samples read for each analysis, about 23 ms at 44.1 kHz.
	/// </summary>
	private const int AnalysisSamples = 1024;

	/// <summary>
	/// Sensitivity 0.5 leaves the loudness as it is; 1 adds this many dB and 0 takes them away.
	/// </summary>
	private const float MaxSensitivityGain = 20f;

	/// <summary>
	/// A beat is a rise of at least this many dB over the recent average, above BeatFloor, and not
	/// sooner than MinTimeBetweenBeats after the last one.
	/// </summary>
	private const float BeatRise = 6f;
	private const float BeatFloor = -60f;
	private const float MinTimeBetweenBeats = 0.15f;

	/// <summary>
	/// Seconds over which the average loudness follows the instant one.
	/// </summary>
	private const float AverageTimeConstant = 0.5f;

	private static MicrophoneManager microphoneManager;

	private static int lastUpdateFrame = -1;
	private static float lastUpdateTime;
	private static float instantAmplitude = MinAmplitude;
	private static float averageAmplitude = MinAmplitude;
	private static bool instantBeat;
	private static float lastBeatTime = float.NegativeInfinity;

	/// <summary>
	/// Starts the microphone if it is not listening yet, then calls onDone. When the microphone
	/// cannot start and the user gives up retrying, onDone is still called and the app goes on
	/// without microphone input.
	/// </summary>
	public static void StartListening(Action onDone)
	{
		if (microphoneManager == null)
		{
			GameObject microphoneObject = new GameObject("Microphone Controller");
			Object.DontDestroyOnLoad(microphoneObject);
			microphoneManager = microphoneObject.AddComponent<MicrophoneManager>();
			// The input is analysed, not played back to the speakers.
			microphoneManager.AudioSource.volume = 0f;
		}

		if (microphoneManager.IsListening)
		{
			onDone?.Invoke();
			return;
		}

		microphoneManager.StartListening(null, () => onDone?.Invoke(), error => onDone?.Invoke());
	}

	/// <summary>
	/// True on the frame a beat is heard.
	/// </summary>
	public static bool GetInstantBeat()
	{
		update();
		return instantBeat;
	}

	/// <summary>
	/// Loudness of the latest samples in dB, at least MinAmplitude (also when not listening).
	/// </summary>
	public static float GetInstantAmplitude()
	{
		update();
		return instantAmplitude;
	}

	/// <summary>
	/// Analyses once a frame, however many callers ask.
	/// </summary>
	private static void update()
	{
		if (lastUpdateFrame == Time.frameCount)
			return;

		float deltaTime = Mathf.Clamp(Time.unscaledTime - lastUpdateTime, 0f, 0.25f);
		lastUpdateFrame = Time.frameCount;
		lastUpdateTime = Time.unscaledTime;

		instantAmplitude = readAmplitude();

		instantBeat = false;
		if (instantAmplitude > BeatFloor && instantAmplitude - averageAmplitude >= BeatRise &&
			Time.unscaledTime - lastBeatTime >= MinTimeBetweenBeats)
		{
			instantBeat = true;
			lastBeatTime = Time.unscaledTime;
		}

		averageAmplitude = Mathf.Lerp(averageAmplitude, instantAmplitude, 1f - Mathf.Exp(-deltaTime / AverageTimeConstant));
	}

	/// <summary>
	/// RMS in dB of the samples just before the microphone's record position, plus the
	/// sensitivity gain.
	/// </summary>
	private static float readAmplitude()
	{
		if (microphoneManager == null || !microphoneManager.IsListening)
			return MinAmplitude;

		AudioClip clip = microphoneManager.AudioSource.clip;
		if (clip == null || clip.samples == 0)
			return MinAmplitude;

		int count = Mathf.Min(AnalysisSamples, clip.samples);
		int position = Microphone.GetPosition(null);
		int start = ((position - count) % clip.samples + clip.samples) % clip.samples;

		float[] data = new float[count * Mathf.Max(1, clip.channels)];
		clip.GetData(data, start);

		double sum = 0;
		foreach (float sample in data)
			sum += sample * sample;
		double rms = Math.Sqrt(sum / data.Length);

		if (rms <= 0)
			return MinAmplitude;

		float amplitude = 20f * (float) Math.Log10(rms) + getSensitivityGain();
		return Mathf.Max(MinAmplitude, amplitude);
	}

	private static float getSensitivityGain()
	{
		if (UserSettings.Active == null)
			return 0f;

		return (UserSettings.Active.GetSensitivityForInstrument() - 0.5f) * 2f * MaxSensitivityGain;
	}
}
