/*
 * Builds the SDK's collaborators: local storage, canvas manager, server client, platform app-list
 * service and Apple sign-in service. Each call returns a new instance. Every factory method is
 * virtual, so a subclass can replace any single product and keep the rest.
 */
using UnityEngine;

namespace BackOfficeSDK
{
    internal class DorberoIdFactory : IDorberoIdFactory
    {
        public DorberoIdFactory()
        {
        }

        public virtual DorberoIdLocalStorage CreateLocalStorage(bool isProduction)
        {
            return new DorberoIdLocalStorage(isProduction);
        }

        public virtual ICanvasManager CreateCanvasManager()
        {
            return new CanvasManager();
        }

        public virtual DorberoIdServer CreateServer(short applicationId, bool isProduction)
        {
            // isProduction chooses between the production and test base addresses, and each server
            // gets its own new request factory.
            var apiUrl = isProduction ? "https://id.backoffice.example/" : "https://id-test.backoffice.example/";

            return new DorberoIdServer(apiUrl, applicationId, new DorberoIdServerRequestFactory());
        }

        public virtual IUserAppsService CreateUserAppsService()
        {
            // The runtime platform picks the implementation: Android and iOS players get their
            // native services, and every other platform, including the editor and desktop builds,
            // falls back to the editor service.
            if (Application.platform == RuntimePlatform.Android)
            {
                return new UserAppsAndroidService();
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return new UserAppsIosService();
            }
            else
            {
                return new UserAppsEditorService();
            }
        }

        public virtual IAppleSignInService CreateAppleSignInService()
        {
            return new AppleSignInService();
        }
    }
}
