namespace BackOfficeSDK
{
    internal interface IDorberoIdFactory
    {
        DorberoIdLocalStorage CreateLocalStorage(bool isProduction);
        ICanvasManager CreateCanvasManager();
        DorberoIdServer CreateServer(short applicationId, bool isProduction);
        IUserAppsService CreateUserAppsService();
        IAppleSignInService CreateAppleSignInService();
    }
}
