// Stand-in for UnityEngine.Video's VideoPlayer and VideoClip. No decoding: a clip is a length, a
// frame rate and a size (from an MP4/MOV file's header, or made by the host with
// UnityHost.CreateVideoClip). The player prepares in the next frame (prepareCompleted), plays by the
// host's unscaled time at its playback speed (started, frameReady for each new video frame when
// sendFrameReadyEvents, loopPointReached at the end, then it loops or stops), pauses, seeks and
// stops; a missing URL raises errorReceived. Part of the Unity stand-in (see README, "Stand-ins").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }

    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }

    public sealed class VideoClip : Object
    {
        public double length { get; internal set; }
        public double frameRate { get; internal set; } = 30;
        public ulong frameCount { get; internal set; }
        public uint width { get; internal set; } = 1920;
        public uint height { get; internal set; } = 1080;
        public ushort audioTrackCount { get; internal set; } = 1;

        internal VideoClip() { }

        internal static VideoClip Create(string name, double length, double frameRate, uint width, uint height, ushort audioTracks)
        {
            return new VideoClip
            {
                name = name, length = Math.Max(0, length), frameRate = frameRate > 0 ? frameRate : 30,
                frameCount = (ulong)Math.Round(Math.Max(0, length) * (frameRate > 0 ? frameRate : 30)),
                width = width, height = height, audioTrackCount = audioTracks,
            };
        }

        /// <summary>
        /// A clip from a video file's header (MP4/MOV: the movie's duration, the video track's
        /// frame count, rate and size); null when the header cannot be read.
        /// </summary>
        internal static VideoClip FromBytes(byte[] bytes, string name)
        {
            try
            {
                var info = Mp4Header.Read(bytes);
                if (info == null) return null;
                return new VideoClip
                {
                    name = name, length = info.duration, frameCount = info.frames,
                    frameRate = info.frames > 0 && info.duration > 0 ? info.frames / info.duration : 30,
                    width = info.width, height = info.height, audioTrackCount = info.audioTracks,
                };
            }
            catch (Exception) { return null; }
        }

        /// <summary>Reads the boxes of an ISO media file that give its length, frames and size.</summary>
        sealed class Mp4Header
        {
            public double duration;
            public ulong frames;
            public uint width, height;
            public ushort audioTracks;

            public static Mp4Header Read(byte[] b)
            {
                var h = new Mp4Header();
                bool found = false;
                foreach (var (type, start, end) in Boxes(b, 0, b.Length))
                    if (type == "moov") { found = h.Movie(b, start, end); break; }
                return found ? h : null;
            }

            static IEnumerable<(string type, int start, int end)> Boxes(byte[] b, int from, int to)
            {
                int p = from;
                while (p + 8 <= to)
                {
                    long size = U32(b, p);
                    string type = Encoding.ASCII.GetString(b, p + 4, 4);
                    int header = 8;
                    if (size == 1) { size = (long)U64(b, p + 8); header = 16; }
                    else if (size == 0) size = to - p;
                    if (size < header || p + size > to) yield break;
                    yield return (type, p + header, (int)(p + size));
                    p += (int)size;
                }
            }

            bool Movie(byte[] b, int start, int end)
            {
                bool gotLength = false;
                foreach (var (type, s, e) in Boxes(b, start, end))
                {
                    if (type == "mvhd")
                    {
                        ReadTime(b, s, out var scale, out var dur);
                        if (scale > 0) { duration = dur / (double)scale; gotLength = true; }
                    }
                    else if (type == "trak") Track(b, s, e);
                }
                return gotLength;
            }

            void Track(byte[] b, int start, int end)
            {
                string handler = null;
                ulong samples = 0;
                uint w = 0, hgt = 0;
                foreach (var (type, s, e) in Boxes(b, start, end))
                {
                    if (type == "tkhd" && e - s >= 8) { w = U32(b, e - 8) >> 16; hgt = U32(b, e - 4) >> 16; }
                    if (type != "mdia") continue;
                    foreach (var (mt, ms, me) in Boxes(b, s, e))
                    {
                        if (mt == "hdlr") handler = Encoding.ASCII.GetString(b, ms + 8, 4);
                        if (mt != "minf") continue;
                        foreach (var (nt, ns, ne) in Boxes(b, ms, me))
                        {
                            if (nt != "stbl") continue;
                            foreach (var (st, ss, se) in Boxes(b, ns, ne))
                                if (st == "stsz") samples = U32(b, ss + 8);
                        }
                    }
                }
                if (handler == "vide") { frames = samples; width = w; height = hgt; }
                else if (handler == "soun") audioTracks++;
            }

            static void ReadTime(byte[] b, int s, out uint scale, out ulong duration)
            {
                if (b[s] == 1) { scale = U32(b, s + 20); duration = U64(b, s + 24); }
                else { scale = U32(b, s + 12); duration = U32(b, s + 16); }
            }

            static uint U32(byte[] b, int p) => (uint)(b[p] << 24 | b[p + 1] << 16 | b[p + 2] << 8 | b[p + 3]);

            static ulong U64(byte[] b, int p) => (ulong)U32(b, p) << 32 | U32(b, p + 4);
        }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);

        [SerializeField] VideoClip m_VideoClip;
        [SerializeField] string m_Url = "";
        [SerializeField] VideoSource m_DataSource;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] bool m_Looping;
        [SerializeField] float m_PlaybackSpeed = 1f;
        [SerializeField] bool m_WaitForFirstFrame = true;
        [SerializeField] VideoRenderMode m_RenderMode = VideoRenderMode.RenderTexture;
        [SerializeField] RenderTexture m_TargetTexture;

        enum State { Stopped, Playing, Paused }

        static readonly HashSet<VideoPlayer> players = new HashSet<VideoPlayer>(ReferenceEqualityComparer.Instance);
        static bool hooked;

        State state;
        bool prepared, preparing;
        int prepareFrame;
        double m_time;
        long lastFrameIndex = -1;
        bool frameDirty, seekPending;
        double m_length, m_frameRate = 30;

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;
        public event EventHandler seekCompleted;
        public event FrameReadyEventHandler frameReady;
        public event ErrorEventHandler errorReceived;

        // ---- what it plays ----

        /// <summary>Setting a clip makes it the source; the player has to prepare again.</summary>
        public VideoClip clip
        {
            get => m_VideoClip;
            set { m_VideoClip = value; m_DataSource = VideoSource.VideoClip; Unprepare(); }
        }

        /// <summary>A file path or file:// URL; setting it makes the URL the source.</summary>
        public string url
        {
            get => m_Url;
            set { m_Url = value ?? ""; m_DataSource = VideoSource.Url; Unprepare(); }
        }

        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }
        public bool sendFrameReadyEvents { get; set; }

        // ---- state ----

        public bool isPrepared => prepared;
        public bool isPlaying => prepared && state == State.Playing;
        public bool isPaused => state == State.Paused;

        /// <summary>The content's length in seconds (0 until prepared from a URL).</summary>
        public double length => prepared ? m_length : m_DataSource == VideoSource.VideoClip && m_VideoClip != null ? m_VideoClip.length : 0;
        public float frameRate => (float)(prepared ? m_frameRate : m_DataSource == VideoSource.VideoClip && m_VideoClip != null ? m_VideoClip.frameRate : 0);

        /// <summary>The play position in seconds; setting it seeks (within the content) and a new frame is ready after.</summary>
        public double time
        {
            get => m_time;
            set
            {
                double len = length;
                m_time = Math.Max(0, len > 0 ? Math.Min(value, len) : value);
                frameDirty = true;
                seekPending = true;
            }
        }

        public long frame
        {
            get => frameRate > 0 ? (long)Math.Floor(m_time * frameRate + 1e-9) : 0;
            set { if (frameRate > 0) time = value / (double)frameRate; }
        }

        // ---- control ----

        /// <summary>Prepares the content: done in the next frame (prepareCompleted), or errorReceived for a URL that is not there.</summary>
        public void Prepare()
        {
            Hook();
            if (prepared || preparing) return;
            if (!HasContent()) return;
            preparing = true;
            // Preparation here always completes on the very next frame. In Unity, Prepare is
            // asynchronous and can take a varying number of frames, so code that depends on when
            // prepareCompleted arrives can behave differently there.
            prepareFrame = Time.frameCount + 1;
        }

        /// <summary>Plays (preparing first when needed); a paused player goes on where it was.</summary>
        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Cannot Play a disabled VideoPlayer.");
                return;
            }
            if (state == State.Playing) return;
            state = State.Playing;
            if (prepared) Begin();
            else Prepare();
        }

        /// <summary>Pauses (preparing first when needed).</summary>
        public void Pause()
        {
            state = State.Paused;
            if (!prepared) Prepare();
        }

        /// <summary>Stops: back to 0, and the player has to prepare again.</summary>
        public void Stop()
        {
            state = State.Stopped;
            m_time = 0;
            lastFrameIndex = -1;
            Unprepare();
        }

        void Unprepare()
        {
            prepared = false;
            preparing = false;
        }

        bool HasContent() => m_DataSource == VideoSource.VideoClip ? m_VideoClip != null : !string.IsNullOrEmpty(m_Url);

        void Begin()
        {
            frameDirty = true;
            Raise(started);
        }

        // ---- lifecycle ----

        void Hook()
        {
            players.Add(this);
            if (hooked) return;
            hooked = true;
            World.FrameUpdate += UpdateAll;
            World.Resetting += () => players.Clear();
        }

        /// <summary>
        /// Unity does not create a target texture on its own: a player in RenderTexture mode
        /// without a targetTexture has nowhere to draw. This stub assigns a 1920×1080 texture
        /// instead.
        /// </summary>
        void Awake()
        {
            // A scene's video player renders into a texture; a blank one stands in for it.
            if (m_TargetTexture == null && m_RenderMode == VideoRenderMode.RenderTexture)
                m_TargetTexture = new RenderTexture(1920, 1080, 0) { name = "targetTexture" };
        }

        void OnEnable()
        {
            Hook();
            if (m_PlayOnAwake && HasContent()) Play();
        }

        /// <summary>A disabled player stops, as in Unity.</summary>
        void OnDisable()
        {
            if (state != State.Stopped || prepared || preparing) Stop();
        }

        void OnDestroy() => players.Remove(this);

        static void UpdateAll()
        {
            foreach (var p in players.ToArray())
            {
                if (p == null) { players.Remove(p); continue; }
                p.Advance(Time.unscaledDeltaTime);
            }
        }

        void Advance(float dt)
        {
            if (preparing && Time.frameCount >= prepareFrame)
            {
                preparing = false;
                if (!Load(out string message))
                {
                    state = State.Stopped;
                    Debug.LogError(message);
                    RaiseError(message);
                    return;
                }
                prepared = true;
                Raise(prepareCompleted);
                if (state == State.Playing) Begin();
                else if (state == State.Paused) frameDirty = true;
            }
            if (!prepared) return;
            if (state == State.Playing)
            {
                if (!frameDirty || !m_WaitForFirstFrame) m_time += dt * m_PlaybackSpeed;
                if (m_length > 0 && m_time >= m_length)
                {
                    Raise(loopPointReached);
                    if (m_Looping)
                    {
                        m_time %= m_length;
                        lastFrameIndex = -1;
                    }
                    else
                    {
                        state = State.Stopped;
                        m_time = 0;
                        lastFrameIndex = -1;
                        return;
                    }
                }
            }
            if (seekPending)
            {
                seekPending = false;
                Raise(seekCompleted);
            }
            if (state == State.Stopped) return;
            long index = frame;
            if (frameDirty || state == State.Playing && index != lastFrameIndex)
            {
                frameDirty = false;
                lastFrameIndex = index;
                if (sendFrameReadyEvents && frameReady != null)
                {
                    try { frameReady(this, index); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        /// <summary>Takes the length, rate and size from the clip, or from the file at the URL.</summary>
        bool Load(out string message)
        {
            message = null;
            VideoClip content = m_VideoClip;
            if (m_DataSource == VideoSource.Url)
            {
                string path = m_Url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? Networking.NetworkEngine.FilePath(m_Url) : m_Url;
                if (!File.Exists(path))
                {
                    message = $"VideoPlayer cannot play url : {m_Url}";
                    return false;
                }
                // Unity can also play other containers from a URL, such as WebM. Here, any file
                // that is not an MP4/MOV box tree gives null and ends in the unsupported-format
                // error.
                content = VideoClip.FromBytes(File.ReadAllBytes(path), Path.GetFileNameWithoutExtension(path));
                if (content == null)
                {
                    message = $"VideoPlayer cannot play url : {m_Url} (unsupported format)";
                    return false;
                }
            }
            if (content == null)
            {
                message = "VideoPlayer cannot play without a VideoClip.";
                return false;
            }
            m_length = content.length;
            m_frameRate = content.frameRate;
            return true;
        }

        void Raise(EventHandler handler)
        {
            if (handler == null) return;
            try { handler(this); }
            catch (Exception e) { Debug.LogException(e); }
        }

        void RaiseError(string message)
        {
            if (errorReceived == null) return;
            try { errorReceived(this, message); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
