using System;

namespace Vuplex.WebView {

    /// <summary>
    /// Event args for the `[IWithKeyboardInput.AuthRequested](https://developer.vuplex.com/webview/IWithKeyboardInput#AuthRequested)`
    /// event.
    /// </summary>
    public class AuthRequestedEventArgs : EventArgs {

        /// <summary>
        /// The host requesting username/password credentials.
        /// </summary>
        public readonly string Host;

        System.Action _cancelCallback;

        System.Action<string, string> _continueCallback;

        /// <summary>
        /// Both callbacks are stored as given; Cancel and Continue call them with no null check.
        /// </summary>
        public AuthRequestedEventArgs(string host, System.Action<string, string> continueCallback, System.Action cancelCallback) {
            Host = host;
            _continueCallback = continueCallback;
            _cancelCallback = cancelCallback;
        }

        /// <summary>
        /// Cancels the authentication request. This method should be called if the app can't or
        /// doesn't want to provide the requested credentials.
        /// </summary>
        public void Cancel() {
            _cancelCallback();
        }

        /// <summary>
        /// Provides the requested username and password credentials.
        /// </summary>
        public void Continue(string username, string password) {
            _continueCallback(username, password);
        }
    }
}
