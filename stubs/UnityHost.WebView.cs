// The host's part (not Unity API) for the web views (Vuplex stand-in): what the page or its user
// does (follow a link, open a popup, ask to close) and what the host can read (live views, history).
using System.Collections.Generic;
using System.Linq;
using Vuplex.WebView;

public static partial class UnityHost
{
    /// <summary>The web views not yet disposed, oldest first.</summary>
    public static IReadOnlyList<IWebView> WebViews => HostWebView.Live.ToArray();

    /// <summary>The user follows a link in the page: a navigation, as LoadUrl.</summary>
    public static void WebViewClickLink(IWebView webView, string url) => webView.LoadUrl(url);

    /// <summary>The page opens a popup (window.open); returns the popup's web view when the popup mode makes one.</summary>
    public static IWebView WebViewOpenPopup(IWebView webView, string url) => (webView as HostWebView)?.OpenPopup(url);

    /// <summary>The page asks to close (window.close()): CloseRequested.</summary>
    public static void WebViewRequestClose(IWebView webView) => (webView as HostWebView)?.RequestClose();

    /// <summary>The URLs the web view has been at, in order (GoBack moves back along it).</summary>
    public static IReadOnlyList<string> WebViewHistory(IWebView webView) => (webView as HostWebView)?.History ?? new string[0];
}
