using UnityEngine;

namespace BackOfficeSDK
{
    internal class UserAppsIosService : IUserAppsService
    {
        private const string IOS_URL_SCHEME_FMT = "dorbero{0}";
        
        /// <summary>
        /// Reporting every app as installed means install buttons are never offered on iOS.
        /// </summary>
        bool IUserAppsService.IsAppInstalled(UserApplicationData app)
        {
            return true; // iOS doesn't support installed apps check
        }

        void IUserAppsService.OpenApp(UserApplicationData app)
        {
            // The constant holds only the scheme name, so "://" makes it an openable URL.
            Application.OpenURL(string.Format(IOS_URL_SCHEME_FMT, app.id) + "://");
        }
    }
}
