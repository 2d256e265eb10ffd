/*
 * Reports no app as installed and opens the Google Play web page for the app's platformId instead
 * of launching anything.
 */
using UnityEngine;

namespace BackOfficeSDK
{
    internal class UserAppsEditorService : IUserAppsService
    {
        private const string GOOGLE_PLAY_STORE_LINK_FMT = "https://play.google.com/store/apps/details?id={0}";

        bool IUserAppsService.IsAppInstalled(UserApplicationData app)
        {
            return false;
        }

        void IUserAppsService.OpenApp(UserApplicationData app)
        {
            string url = string.Format(GOOGLE_PLAY_STORE_LINK_FMT, app.platformId);
            Application.OpenURL(url);
        }
    }
}
