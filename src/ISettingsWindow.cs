/*
 * Declares the settings window. It raises link clicks by service type and unlink clicks with the
 * linked service's data. Its owner refreshes the app and the service lists, and wraps each link or
 * unlink in matching Start and Finish loading calls.
 */
using System;
using System.Collections.Generic;

namespace BackOfficeSDK
{
    internal interface ISettingsWindow : IWindow
    {
        event Action<string> LinkServiceButtonClickEvent;
        event Action<UserServiceData> UnlinkServiceButtonClickEvent;

        void UpdateMyApp(UserApplicationData myApp);
        void UpdateServices(List<UserServiceData> services, List<string> supportedServiceTypes);
        void AddService(UserServiceData service);
        void RemoveService(UserServiceData service);
        void StartLinkLoading(string serviceType);
        void FinishLinkLoading(string serviceType);
        void StartUnlinkLoading(UserServiceData service);
        void FinishUnlinkLoading(UserServiceData service);
    }
}
