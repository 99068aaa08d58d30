// Stand-in for the Vuplex 3D WebView API the browsers use (namespace Vuplex.WebView): IWebView,
// IWithPopups and their event arguments. A web view is a host: the one given here keeps a
// navigation history and raises the events on the host's frames; it renders and fetches nothing.
// The host drives the page's side (links, popups, close) through UnityHost (UnityHost.WebView.cs).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Vuplex.WebView
{
    public interface IWebView
    {
        /// <summary>The page's URL ("" before the first load).</summary>
        string Url { get; }

        /// <summary>Raised when a navigation commits, on the frame after it was asked for.</summary>
        event EventHandler<UrlChangedEventArgs> UrlChanged;

        /// <summary>Raised when the page asks to close (window.close()).</summary>
        event EventHandler CloseRequested;

        /// <summary>Started with the URL change, Finished on the frame after.</summary>
        event EventHandler<ProgressChangedEventArgs> LoadProgressChanged;

        void LoadUrl(string url);

        void LoadHtml(string html);

        void GoBack();

        Task<bool> CanGoBack();
    }

    public interface IWithPopups
    {
        void SetPopupMode(PopupMode popupMode);

        event EventHandler<PopupRequestedEventArgs> PopupRequested;
    }

    public enum PopupMode
    {
        /// <summary>The popup's URL loads in the web view that asked for it (the default).</summary>
        LoadInOriginalWebView,
        /// <summary>A new web view loads the popup and PopupRequested hands it over.</summary>
        LoadInNewWebView,
        /// <summary>PopupRequested is raised with no web view and nothing loads.</summary>
        NotifyWithoutLoading,
    }

    public enum ProgressChangeType { Started, Finished, Failed, Updated }

    public class UrlChangedEventArgs : EventArgs
    {
        public readonly string Url;

        public UrlChangedEventArgs(string url) { Url = url; }
    }

    public class ProgressChangedEventArgs : EventArgs
    {
        public readonly ProgressChangeType Type;
        /// <summary>0..1.</summary>
        public readonly float Progress;

        public ProgressChangedEventArgs(ProgressChangeType type, float progress)
        {
            Type = type;
            Progress = progress;
        }
    }

    public class PopupRequestedEventArgs : EventArgs
    {
        public readonly string Url;
        /// <summary>The web view loading the popup (LoadInNewWebView), else null.</summary>
        public readonly IWebView WebView;

        public PopupRequestedEventArgs(string url, IWebView webView)
        {
            Url = url;
            WebView = webView;
        }
    }

    /// <summary>The web view the prefabs make: a navigation history, events on the host's frames.</summary>
    internal sealed class HostWebView : IWebView, IWithPopups
    {
        static readonly List<HostWebView> live = new List<HostWebView>();
        static readonly List<(int frame, HostWebView view, Action action)> scheduled = new List<(int, HostWebView, Action)>();

        readonly List<string> history = new List<string>();
        int historyIndex = -1;
        PopupMode popupMode = PopupMode.LoadInOriginalWebView;

        static HostWebView()
        {
            World.FrameUpdate += RunScheduled;
            World.Resetting += () =>
            {
                foreach (var view in live.ToArray()) view.Dispose();
                live.Clear();
                scheduled.Clear();
            };
        }

        internal HostWebView() { live.Add(this); }

        internal static IReadOnlyList<HostWebView> Live => live;

        internal bool IsDisposed { get; private set; }

        internal IReadOnlyList<string> History => history;

        public string Url { get; private set; } = "";

        public event EventHandler<UrlChangedEventArgs> UrlChanged;
        public event EventHandler CloseRequested;
        public event EventHandler<ProgressChangedEventArgs> LoadProgressChanged;
        public event EventHandler<PopupRequestedEventArgs> PopupRequested;

        public void LoadUrl(string url)
        {
            if (IsDisposed) return;
            Schedule(() => Navigate(url ?? "", true));
        }

        public void LoadHtml(string html)
        {
            if (IsDisposed) return;
            Schedule(() => Navigate("about:blank", true));
        }

        public void GoBack()
        {
            if (IsDisposed) return;
            Schedule(() =>
            {
                if (historyIndex <= 0) return;
                historyIndex--;
                Navigate(history[historyIndex], false);
            });
        }

        public Task<bool> CanGoBack() => Task.FromResult(!IsDisposed && historyIndex > 0);

        public void SetPopupMode(PopupMode popupMode) => this.popupMode = popupMode;

        /// <summary>The page asks for a popup; what happens follows the popup mode. Returns the new web view, if any.</summary>
        internal HostWebView OpenPopup(string url)
        {
            if (IsDisposed) return null;
            switch (popupMode)
            {
                case PopupMode.LoadInNewWebView:
                    var popup = new HostWebView();
                    popup.LoadUrl(url);
                    Raise(() => PopupRequested?.Invoke(this, new PopupRequestedEventArgs(url, popup)));
                    return popup;
                case PopupMode.NotifyWithoutLoading:
                    Raise(() => PopupRequested?.Invoke(this, new PopupRequestedEventArgs(url, null)));
                    return null;
                default:
                    LoadUrl(url);
                    return null;
            }
        }

        internal void RequestClose()
        {
            if (!IsDisposed) Raise(() => CloseRequested?.Invoke(this, EventArgs.Empty));
        }

        internal void Dispose()
        {
            IsDisposed = true;
            live.Remove(this);
        }

        void Navigate(string url, bool push)
        {
            if (push)
            {
                if (historyIndex < history.Count - 1) history.RemoveRange(historyIndex + 1, history.Count - historyIndex - 1);
                history.Add(url);
                historyIndex = history.Count - 1;
            }
            Url = url;
            Raise(() => UrlChanged?.Invoke(this, new UrlChangedEventArgs(url)));
            Raise(() => LoadProgressChanged?.Invoke(this, new ProgressChangedEventArgs(ProgressChangeType.Started, 0f)));
            Schedule(() => Raise(() => LoadProgressChanged?.Invoke(this, new ProgressChangedEventArgs(ProgressChangeType.Finished, 1f))));
        }

        void Schedule(Action action) => scheduled.Add((Time.frameCount + 1, this, action));

        static void RunScheduled()
        {
            foreach (var item in scheduled.ToArray())
            {
                if (item.frame > Time.frameCount) continue;
                scheduled.Remove(item);
                if (!item.view.IsDisposed) item.action();
            }
        }

        /// <summary>A handler's exception is logged, as Unity logs it.</summary>
        static void Raise(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}

namespace Vuplex.WebView.Internal
{
    public static class Dispatcher
    {
        /// <summary>Runs the action on the main thread, when the frame next pumps its queue (after the updates).</summary>
        public static void RunOnMainThread(Action action)
        {
            if (action == null) return;
            World.context.Post(_ => action(), null);
        }
    }
}
