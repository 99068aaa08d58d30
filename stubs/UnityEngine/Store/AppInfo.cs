// Stand-in for UnityEngine.Store.AppInfo (Unity Distribution Portal): the app's store identity,
// as 003's AppStoreSettings fills it. Plain data.
namespace UnityEngine.Store
{
    public class AppInfo
    {
        public string clientId;
        public string clientKey;
        public string appId;
        public string appKey;
        public bool debug;
    }
}
