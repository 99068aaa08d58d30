// Stand-in for the YouTube video player component that 001's AppInfoDialogController holds (a
// global type, as that file names it with no using). It plays nothing: LoadVideo raises
// OnBufferingStateChanged(true) on the next frame, then OnVideoLoaded and
// OnBufferingStateChanged(false) on the frame after.
using System;
using UnityEngine;

public class YouTubePlayer : MonoBehaviour
{
    int loadFrame = -1;
    int loadStep;

    public event Action<bool> OnBufferingStateChanged;
    public event Action OnVideoLoaded;

    /// <summary>The URL last given to LoadVideo.</summary>
    public string VideoUrl { get; private set; }

    /// <summary>The volume last set, 0..1.</summary>
    public float Volume { get; private set; } = 1f;

    /// <summary>True once the last video asked for has loaded.</summary>
    public bool IsVideoLoaded { get; private set; }

    /// <summary>True while the video image is shown (after a load, until ClearVideoImage).</summary>
    public bool HasVideoImage { get; private set; }

    public void LoadVideo(string url)
    {
        VideoUrl = url;
        IsVideoLoaded = false;
        loadFrame = Time.frameCount;
        loadStep = 0;
    }

    public void ClearVideoImage() => HasVideoImage = false;

    public void SetVolume(float volume) => Volume = Mathf.Clamp01(volume);

    void Update()
    {
        if (loadFrame < 0 || Time.frameCount <= loadFrame) return;
        loadFrame = Time.frameCount;
        if (loadStep == 0)
        {
            loadStep = 1;
            OnBufferingStateChanged?.Invoke(true);
            return;
        }
        loadFrame = -1;
        IsVideoLoaded = true;
        HasVideoImage = true;
        OnVideoLoaded?.Invoke();
        OnBufferingStateChanged?.Invoke(false);
    }
}
