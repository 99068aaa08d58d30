// Stand-in for the step-sequencer components the metronome and the drum sequencer use (an outside
// helper script, not part of this project): a SequencerDriver ticks one step per beat at its bpm
// on the host's frames; each Sequencer plays its sound and raises OnBeat on the steps its pattern
// has on.
using System;
using UnityEngine;

public class Sequencer : MonoBehaviour
{
    /// <summary>The step being played, counted from 1; shared by all sequencers, as the driver sets it.</summary>
    public static int CurrentStep { get; internal set; }

    public int bpm = 120;

    /// <summary>The pattern: true where the step plays.</summary>
    public bool[] sequence = new bool[16];

    [SerializeField] private AudioSource audioSource;

    public event Action OnBeat;

    internal void Tick(int step)
    {
        if (step - 1 >= sequence.Length || !sequence[step - 1]) return;
        var source = audioSource != null ? audioSource : GetComponent<AudioSource>();
        if (source != null) source.Play();
        OnBeat?.Invoke();
    }
}

public class SequencerDriver : MonoBehaviour
{
    public int bpm = 120;

    /// <summary>The sequencers it drives; when none are set, every sequencer in the scene.</summary>
    [SerializeField] private Sequencer[] sequencers = new Sequencer[0];

    private float sinceStep;

    public bool IsPlaying { get; private set; }

    public void SetBpm(int value) => bpm = value;

    public void Play()
    {
        IsPlaying = true;
        sinceStep = 0f;
        Sequencer.CurrentStep = 0;
        Advance();
    }

    public void Stop()
    {
        IsPlaying = false;
        Sequencer.CurrentStep = 0;
    }

    private void Update()
    {
        if (!IsPlaying || bpm <= 0) return;
        sinceStep += Time.deltaTime;
        float stepLength = 60f / bpm;
        while (sinceStep >= stepLength)
        {
            sinceStep -= stepLength;
            Advance();
        }
    }

    private void Advance()
    {
        var driven = sequencers.Length > 0 ? sequencers : FindObjectsOfType<Sequencer>();
        int steps = 1;
        foreach (var s in driven) steps = Mathf.Max(steps, s.sequence.Length);
        Sequencer.CurrentStep = Sequencer.CurrentStep % steps + 1;
        foreach (var s in driven) s.Tick(Sequencer.CurrentStep);
    }
}
