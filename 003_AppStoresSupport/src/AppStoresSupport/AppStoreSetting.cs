/*
 * Holds one app store's serializable test-mode flag, app ID and app key.
 */
using System;
using UnityEngine.Store;

namespace AppStoresSupport
{
    [Serializable]
    public class AppStoreSetting
    {
        public bool IsTestMode;
        public string AppID = "";
        public string AppKey = "";
    }
}
