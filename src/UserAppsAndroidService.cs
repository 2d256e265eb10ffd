/*
 * Checks whether an app is installed by its platformId. An installed app is opened directly;
 * otherwise its store page opens through a market link.
 */
using UnityEngine;

namespace BackOfficeSDK
{
    internal class UserAppsAndroidService : IUserAppsService
    {
        private const string ANDROID_STORE_LINK_FMT = "market://details?id={0}";

        bool IUserAppsService.IsAppInstalled(UserApplicationData app)
        {
            return NativeManager.IsAppInstalled(app.platformId);
        }

        void IUserAppsService.OpenApp(UserApplicationData app)
        {
	        bool isInstalled = NativeManager.IsAppInstalled(app.platformId);
            if (isInstalled)
            {
	            NativeManager.OpenInstalledApp(app.platformId);
            }
            else
            {
                // platformId fills the {0} placeholder, so the store link needs it to be the
                // package identifier.
                string url = string.Format(ANDROID_STORE_LINK_FMT, app.platformId);
	            Application.OpenURL(url);
            }
        }
    }
}
