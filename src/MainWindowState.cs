/*
 * Main window for a signed-in user, built from the UserResponseData it is constructed with. On
 * entry it lists the current application first. It then puts every other application under "my
 * apps" if the user is registered in it, or under "other apps" otherwise, each marked installed or
 * not through userAppsService. Settings and sign-out move to their own states with the same user
 * data. The open and install buttons look up the application by id and hand it to userAppsService.
 */
using System.Linq;

namespace BackOfficeSDK
{
    internal class MainWindowState : BaseWindowState
    {
        private readonly UserResponseData _userResponseData;
        private IMainWindow _window;

        public MainWindowState(UserResponseData userResponseData)
        {
            _userResponseData = userResponseData;
        }

        public override void OnEnterState(OverlayController overlay)
        {
            base.OnEnterState(overlay);

            _overlay.CurrentWindowManager.LoadWindow<IMainWindow>("MainWindow").Done(window =>
            {
                _window = window;

                _window.Open();
                _window.SettingsButtonClickEvent += OnSettingsButtonClick;
                _window.SignOutButtonClickEvent += OnSignOutButtonClick;
                _window.OpenAppButtonClickEvent += OnOpenAppButtonClick;
                _window.InstallButtonClickEvent += OnInstallButtonClick;

                // The current app is the entry whose id matches applicationId, and it is added as
                // Current whatever its installed or registered flags say.
                UserApplicationData currentApp = _userResponseData.applications.FirstOrDefault(a => a.id == _userResponseData.applicationId);
                _window.AddToMyApps(currentApp, ApplicationType.Current);

                // With applications 1, 2 and 3 and applicationId 2, app 2 was already added above,
                // and apps 1 and 3 are placed by their own flags.
                for (int i = 0; i < _userResponseData.applications.Length; i++)
                {
                    UserApplicationData userApp = _userResponseData.applications[i];
                    if (userApp.id != _userResponseData.applicationId)
                    {
                        // userAppsService is asked about each app at entry time, and the lists are
                        // not updated while the window stays open.
                        ApplicationType type = IsAppInstalled(userApp) ? ApplicationType.Installed : ApplicationType.NotInstalled;
                        if (userApp.isRegistered)
                        {
                            _window.AddToMyApps(userApp, type);
                        }
                        else
                        {
                            _window.AddToOtherApps(userApp, type);
                        }
                    }
                }
            });

            // The header shows the signed-in user's e-mail, whereas the login states hide it.
            UpdateEmail(_userResponseData.email);
        }

        public override void OnExitState()
        {
            _window.SettingsButtonClickEvent -= OnSettingsButtonClick;
            _window.SignOutButtonClickEvent -= OnSignOutButtonClick;
            _window.OpenAppButtonClickEvent -= OnOpenAppButtonClick;
            _window.InstallButtonClickEvent -= OnInstallButtonClick;

            _window.Close();

            base.OnExitState();
            _exitPromise.Resolve();
        }

        private void OnSettingsButtonClick()
        {
            _overlay.Transition(new SettingsWindowState(_userResponseData));
        }

        private void OnSignOutButtonClick()
        {
            _overlay.Transition(new SignOutWindowState(_userResponseData));
        }

        private void OnOpenAppButtonClick(short appId)
        {
            // The id comes from the window's button and is matched against the same applications
            // array the lists were built from.
            UserApplicationData userApplication = _userResponseData.applications.First(a => a.id == appId);
            _overlay.elrerioIdService.userAppsService.OpenApp(userApplication);
        }

        private void OnInstallButtonClick(short appId)
        {
            // The install button is handled with the same lookup and OpenApp call as the open
            // button.
            UserApplicationData userApplication = _userResponseData.applications.First(a => a.id == appId);
            _overlay.elrerioIdService.userAppsService.OpenApp(userApplication);
        }

        private bool IsAppInstalled(UserApplicationData userApp)
        {
            return _overlay.elrerioIdService.userAppsService.IsAppInstalled(userApp);
        }
    }
}
