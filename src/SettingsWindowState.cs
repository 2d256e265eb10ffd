/*
 * State for the settings screen. It shows the current app and the linked login services, and it
 * lets the user link or unlink a service. Linking asks a login controller for a token and then
 * sends a link request. Unlinking sends a request with the service id. Both set IsBusy while their
 * request runs, so back navigation and further clicks are ignored. On success they update both
 * _userResponseData.links and the window, and an expired token goes to ProcessExpiredTokenCase.
 */
using System.Collections.Generic;
using System.Linq;

namespace BackOfficeSDK
{
    internal class SettingsWindowState : BaseWindowState
    {
        /// <summary>
        /// Shared user data: link and unlink results are written back into its links list, so
        /// states built later from it see the change.
        /// </summary>
        private readonly UserResponseData _userResponseData;

        private ISettingsWindow _window;
        private List<ILoginServiceController> _loginControllers;

        public SettingsWindowState(UserResponseData userResponseData)
        {
            _userResponseData = userResponseData;
            // links is made non-null here, so the Add and RemoveAll calls below never meet a null
            // list.
            if (_userResponseData.links == null)
            {
                _userResponseData.links = new List<UserServiceData>();
            }
        }

        public override void OnEnterState(OverlayController overlay)
        {
            base.OnEnterState(overlay);

            // The controllers are built before the window loads, so OnLoaded can list their
            // service types.
            CreateLoginControllers(overlay);

            _overlay.CurrentWindowManager.LoadWindow<ISettingsWindow>("Settings").Done(OnLoaded);

            void OnLoaded(ISettingsWindow window)
            {
                _window = window;
                _window.Open();
                _window.LinkServiceButtonClickEvent += OnLinkServiceButtonClick;
                _window.UnlinkServiceButtonClickEvent += OnUnlinkServiceButtonClick;

                // FirstOrDefault gives null when no application matches applicationId, and that
                // null is passed to UpdateMyApp.
                var app = _userResponseData.applications.FirstOrDefault((a) => a.id == _userResponseData.applicationId);
                _window.UpdateMyApp(app);
                
                // The window gets both the current links and the service types that can be linked
                // on this device.
                _window.UpdateServices(_userResponseData.links, _loginControllers.Select(x => x.GetServiceType()).ToList());
            }
        }

        public override void OnExitState()
        {
            // The handlers are removed before the window closes, so the window no longer calls
            // into this state after it is left.
            _window.LinkServiceButtonClickEvent -= OnLinkServiceButtonClick;
            _window.UnlinkServiceButtonClickEvent -= OnUnlinkServiceButtonClick;
            _window.Close();

            base.OnExitState();
            // _exitPromise is resolved last, after the window has closed and the base cleanup has
            // run.
            _exitPromise.Resolve();
        }

        protected override bool IsBackButtonVisible() => true;

        protected override void OnBackButtonClick()
        {
            // While a link or unlink request is running, the back button does nothing.
            if (IsBusy) return;

            _overlay.Transition(new MainWindowState(_userResponseData));
        }

        private void CreateLoginControllers(OverlayController overlay)
        {
            _loginControllers = new List<ILoginServiceController>();

            // Facebook is always offered, and Apple only where the Apple sign-in service reports
            // support, so the list holds one or two controllers.
            _loginControllers.Add(new FacebookLoginServiceController(overlay));

            if (_overlay.elrerioIdService.appleSignInService.IsSupported())
            {
                _loginControllers.Add(new AppleLoginServiceController(overlay));
            }
        }

        private void OnLinkServiceButtonClick(string serviceType)
        {
            if (IsBusy) return;

            OnStartServiceLink(serviceType);

            var loginController = GetLoginServiceControllerByType(serviceType);

            // The busy state set above stays on until the token arrives and any link request
            // finishes.
            var promise = loginController.GetLinkToken();
            promise.Done((token) => OnLinkTokenReceived(serviceType, token));
        }

        private void OnLinkTokenReceived(string serviceType, string token)
        {
            if (token != null)
            {
                var loginController = GetLoginServiceControllerByType(serviceType);
                var promise = loginController.LinkService(token);

                promise.Done((resp) => OnLinkServiceRequestCompleted(serviceType, resp));
            }
            else
            {
                // Without a token no request is sent: loading ends and nothing else changes.
                OnFinishServiceLink(serviceType);
            }
        }

        private void OnLinkServiceRequestCompleted(string serviceType, ServerResponse<UserServiceData> response)
        {
            // Loading ends first, so the window is usable again whatever the outcome; failures
            // other than token expiry do nothing more.
            OnFinishServiceLink(serviceType);

            if (response.IsTokenExpiredError())
            {
                ProcessExpiredTokenCase();
            }
            else if (!response.isError)
            {
                // On success the new link is added to the shared data and shown in the window.
                _userResponseData.links.Add(response.data);
                _window.AddService(response.data);
            }
        }

        private void OnUnlinkServiceButtonClick(UserServiceData service)
        {
            if (IsBusy) return;

            OnStartServiceUnlink(service);

            var loginController = GetLoginServiceControllerByType(service.type);

            var promise = loginController.UnlinkService(service.id);
            promise.Done((resp) => OnUnlinkServiceRequestCompleted(service, resp));
        }

        private void OnUnlinkServiceRequestCompleted(UserServiceData service, ServerResponse<object> response)
        {
            OnFinishServiceUnlink(service);

            if (response.IsTokenExpiredError())
            {
                ProcessExpiredTokenCase();
            }
            else if (!response.isError)
            {
                // This removes the entry that was clicked, keeping the shared list in step with
                // the window.
                _userResponseData.links.RemoveAll(x => x == service);
                _window.RemoveService(service);
            }
        }

        private void OnStartServiceLink(string serviceType)
        {
            IsBusy = true;
            _window.StartLinkLoading(serviceType);
        }

        private void OnFinishServiceLink(string serviceType)
        {
            IsBusy = false;
            _window.FinishLinkLoading(serviceType);
        }

        private void OnStartServiceUnlink(UserServiceData service)
        {
            IsBusy = true;
            _window.StartUnlinkLoading(service);
        }

        private void OnFinishServiceUnlink(UserServiceData service)
        {
            IsBusy = false;
            _window.FinishUnlinkLoading(service);
        }

        private ILoginServiceController GetLoginServiceControllerByType(string type)
        {
            // Linear search by service type. It returns null when no controller handles the type,
            // for example an Apple service on a device where Apple sign-in isn't supported.
            for (var i = 0; i < _loginControllers.Count; i++)
            {
                if (type == _loginControllers[i].GetServiceType())
                    return _loginControllers[i];
            }

            return null;
        }
    }
}
