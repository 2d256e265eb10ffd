/*
 * Static entry point that forwards initialization, overlay display and account queries to one
 * lazily created DorberoIdService. Language and logger settings bypass the service and go to
 * LocalizationManager and DorberoIdDebug directly. Show opens nothing until Init has succeeded.
 * CurrentAccount stays null until Init loads the stored account.
 */
#pragma warning disable 1591

using System;
using JetBrains.Annotations;

namespace BackOfficeSDK
{
    public static class DorberoId
    {
        private static DorberoIdService _service;

        private static DorberoIdService Service
        {
            // Built on first access, so reading IsInitialized or CurrentAccount before Init
            // already creates the service, along with its user-apps and Apple sign-in services,
            // through the factory.
            get
            {
                if (_service == null)
                {
                    _service = CreateService();
                }
                return _service;
            }
        }

        public static bool IsInitialized => Service.IsInitialized;

        public static Account CurrentAccount => Service.Account;

        /// <summary>
        /// Application id and environment always come from DorberoSettings, never from the caller.
        /// </summary>
        public static void Init(IDorberoIdInitializationListener initializationListener)
        {
            var applicationId = DorberoSettings.Instance.ApplicationId;
            var isProduction = DorberoSettings.Instance.IsProduction;

            Service.Init(
                applicationId,
                isProduction,
                initializationListener
            );
        }

        public static void Show(IDorberoIdOverlayListener overlayListener)
        {
            Service.Show(overlayListener);
        }

        /// <summary>
        /// Returns whatever LocalizationManager reports for the code; the service is not involved.
        /// </summary>
        public static bool SetLanguage(string languageCode)
        {
            return LocalizationManager.Instance.UpdateLanguage(languageCode);
        }

        /// <summary>
        /// Passing null turns logging off, because DorberoIdDebug checks the logger on every call.
        /// </summary>
        public static void SetLogger([CanBeNull] ILogger logger)
        {
            DorberoIdDebug.currentLogger = logger;
        }

        private static DorberoIdService CreateService()
        {
            var factory = new DorberoIdFactory();
            return new DorberoIdService(factory);
        }
        /// <summary>
        /// Replaces the cached service, so every later call through this class goes to the given
        /// instance; passing null makes the next access build a new one through CreateService.
        /// </summary>
        internal static void OverrideService(DorberoIdService service)
        {
            _service = service;
        }

    }
}
