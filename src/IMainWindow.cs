using System;

namespace BackOfficeSDK
{
    internal interface IMainWindow : IWindow
    {
        event Action SettingsButtonClickEvent;
        event Action SignOutButtonClickEvent;
        /// <summary>
        /// The short here matches the type of DorberoSettings.ApplicationId.
        /// </summary>
        event Action<short> OpenAppButtonClickEvent;
        event Action<short> InstallButtonClickEvent;

        void AddToMyApps(UserApplicationData app, ApplicationType appType);
        void AddToOtherApps(UserApplicationData app, ApplicationType appType);
    }
}
