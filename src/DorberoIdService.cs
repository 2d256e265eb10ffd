/*
 * Owns the account state and server connection behind the static DorberoId facade. Init creates
 * the server and local storage through the factory, restores the stored account and its token,
 * then sends an init request. Only a successful response sets IsInitialized and replaces the
 * account with the registered or guest account returned by the server. Account changes made by
 * UpdateAccount keep the server token and the saved copy in step. Show lazily builds one
 * OverlayController that receives this service, and refuses to open anything before
 * initialization.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace BackOfficeSDK
{
    class DorberoIdService
    {
        public readonly IUserAppsService userAppsService;
        public readonly IAppleSignInService appleSignInService;

        public bool IsInitialized { get; private set; }

        public Account Account { get; private set; }

        public DorberoIdServer Server { get; private set; }

        public DorberoIdLocalStorage LocalStorage { get; private set; }

        private readonly IDorberoIdFactory _factory;
        private OverlayController _overlay;

        public DorberoIdService(IDorberoIdFactory factory)
        {
            _factory = factory;
            userAppsService = _factory.CreateUserAppsService();
            appleSignInService = _factory.CreateAppleSignInService();
        }

        /// <summary>
        /// Reports an earlier initialization or missing BackOffice through the listener and returns
        /// without touching Server or LocalStorage; a null listener makes these failures silent.
        /// </summary>
        public void Init(short applicationId, bool isProduction, [CanBeNull] IDorberoIdInitializationListener initializationListener)
        {
            if (IsInitialized)
            {
                if (initializationListener != null)
                {
                    initializationListener.OnInitializationFailed(Account, "DorberoId has been already initialized");
                }
                return;
            }

            if (IsBackOfficeInitialized() == false)
            {
                if (initializationListener != null)
                {
                    initializationListener.OnInitializationFailed(Account, "DorberoId requires BackOffice initialization");
                }
                return;
            }

            Server = _factory.CreateServer(applicationId, isProduction);
            LocalStorage = _factory.CreateLocalStorage(isProduction);
            // Must run after both factory calls above, because it reads LocalStorage and sets the
            // token on Server; the stored token is therefore on Server before the init request is
            // built.
            UpdateAccountByLocalStorage();

            var initRequest = Server.Init();
            initRequest.Send()
                .Done(
                    x => OnInitRequestDone(x, initializationListener)
                );
        }

        public void Show(IDorberoIdOverlayListener overlayListener)
        {
            if (IsInitialized)
            {
                // Created once and reused on later Show calls, so the canvas manager is requested
                // from the factory only the first time.
                if (_overlay == null)
                {
                    _overlay = new OverlayController(this, _factory.CreateCanvasManager());
                }
                _overlay.Show(overlayListener);
            }
            else
            {
                if (overlayListener != null)
                {
                    overlayListener.OnOverlayError("DorberoId init required");
                }
            }
        }

        public void UpdateRegisteredAccount(long id, string token)
        {
            UpdateAccount(
                Account.CreateRegisteredAccount(id, token)
            );
        }

        public void UpdateGuestAccount(long id, string token)
        {
            UpdateAccount(
                Account.CreateGuestAccount(id, token)
            );
        }

        public void UpdateAccountByLocalStorage()
        {
            Account = LocalStorage.GetAccount();
            // A missing stored account clears the server token instead of leaving an earlier one
            // in place.
            Server.SetToken(Account?.token);
        }

        /// <summary>
        /// Clears the account both in memory and in local storage; the token on Server is not
        /// changed here.
        /// </summary>
        public void RemoveAccount()
        {
            Account = null;
            LocalStorage.RemoveAccount();
        }

        private void UpdateAccount(Account account)
        {
            Account = account;

            Server.SetToken(account?.token);

            LocalStorage.SaveAccount(Account);
        }

        private bool IsBackOfficeInitialized()
        {
            // In the editor the BackOffice check always passes, so Init proceeds even when
            // BackOffice was never initialized.
            return Application.isEditor || BackOffice.IsInitialized;
        }

        private void OnInitRequestDone(ServerResponse<InitResponseData> initResponse, [CanBeNull] IDorberoIdInitializationListener initializationListener)
        {
            // On failure IsInitialized stays false and the listener receives the account restored
            // from local storage, which may be null; an internal client error yields its code and
            // message, and any other error is reported as a network error.
            if (initResponse.isError)
            {
                if (initResponse.internalClientError != null)
                {
                    var message = $"Internal error code: {initResponse.internalClientError.code} message: {initResponse.internalClientError.msg}";
                    if (initializationListener != null)
                    {
                        initializationListener.OnInitializationFailed(Account, message);
                    }
                }
                else
                {
                    if (initializationListener != null)
                    {
                        initializationListener.OnInitializationFailed(Account, "Network error");
                    }
                }
                return;
            }

            // Set before the account update and the OnInitialized callback, so the listener
            // already sees the service as initialized.
            IsInitialized = true;

            if (initResponse.data.isRegistered)
            {
                UpdateRegisteredAccount(initResponse.data.id, initResponse.data.token);
            }
            else
            {
                UpdateGuestAccount(initResponse.data.id, initResponse.data.token);
            }

            if (initializationListener != null)
            {
                initializationListener.OnInitialized(Account);
            }
        }
    }
}
