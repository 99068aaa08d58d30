// Stand-in for Vuplex 3D WebView's CanvasWebViewPrefab: a UI object holding a web view. Its web
// view is ready on the frame after it is made (Initialized, WaitUntilInitialized); destroying it
// disposes the web view. Nothing is rendered.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Vuplex.WebView
{
    public class CanvasWebViewPrefab : MonoBehaviour
    {
        IWebView webViewToUse;
        int madeOnFrame;
        bool initialized;
        readonly TaskCompletionSource<bool> initializedSource = new TaskCompletionSource<bool>();

        /// <summary>Raised on the frame after the prefab is made, once WebView is set.</summary>
        public event EventHandler Initialized;

        /// <summary>Null until initialized.</summary>
        public IWebView WebView { get; private set; }

        public bool RemoteDebuggingEnabled { get; set; }

        /// <summary>A prefab with a new web view.</summary>
        public static CanvasWebViewPrefab Instantiate() => Make(null);

        /// <summary>A prefab showing a web view made elsewhere (a popup's).</summary>
        public static CanvasWebViewPrefab Instantiate(IWebView webView) => Make(webView);

        static CanvasWebViewPrefab Make(IWebView webView)
        {
            var go = new GameObject("CanvasWebViewPrefab", typeof(RectTransform));
            var prefab = go.AddComponent<CanvasWebViewPrefab>();
            prefab.webViewToUse = webView;
            prefab.madeOnFrame = Time.frameCount;
            return prefab;
        }

        public Task WaitUntilInitialized() => initializedSource.Task;

        /// <summary>Destroys the prefab's GameObject and its web view.</summary>
        public void Destroy() => UnityEngine.Object.Destroy(gameObject);

        void Update()
        {
            if (initialized || Time.frameCount <= madeOnFrame) return;
            initialized = true;
            WebView = webViewToUse ?? new HostWebView();
            initializedSource.TrySetResult(true);
            try { Initialized?.Invoke(this, EventArgs.Empty); }
            catch (Exception e) { Debug.LogException(e); }
        }

        void OnDestroy()
        {
            (WebView as HostWebView)?.Dispose();
            (webViewToUse as HostWebView)?.Dispose();
        }
    }
}
