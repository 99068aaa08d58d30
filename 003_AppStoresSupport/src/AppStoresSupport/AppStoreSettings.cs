/*
 * Stores the Unity client credentials and the Xiaomi store setting as a ScriptableObject asset,
 * and getAppInfo merges both into one AppInfo.
 */
using UnityEngine;
using UnityEngine.Store;

namespace AppStoresSupport
{
    using AppInfo = UnityEngine.Store.AppInfo;

    /// 관리할 앱스토어가 많을 수 있으므로 각 앱스토어의 설정값들을 확장가능하도록 관리한다.
    [System.Serializable]
    public class AppStoreSettings : ScriptableObject
    {
        public string UnityClientID = "";
        public string UnityClientKey = "";
        public string UnityClientRSAPublicKey = "";

        public AppStoreSetting XiaomiAppStoreSetting = new AppStoreSetting();
        /// <summary>
        /// Each call returns a new AppInfo built from the client ID and key plus the Xiaomi app ID
        /// and key, with the Xiaomi test-mode flag used as debug.
        /// </summary>
        public AppInfo getAppInfo()
        {
            return new AppInfo()
            {
                clientId = UnityClientID,
                clientKey = UnityClientKey,
                appId = XiaomiAppStoreSetting.AppID,
                appKey = XiaomiAppStoreSetting.AppKey,
                debug = XiaomiAppStoreSetting.IsTestMode
            };
        }
    }
}
