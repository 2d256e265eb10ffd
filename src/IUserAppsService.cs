/*
 * Declares a check for whether a user's application is installed, and a way to open it.
 */
namespace BackOfficeSDK
{
    internal interface IUserAppsService
    {
        bool IsAppInstalled(UserApplicationData app);
        void OpenApp(UserApplicationData app);
    }
}
