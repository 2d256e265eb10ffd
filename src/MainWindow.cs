/*
 * App list window that shows user applications in two containers, one for the user's own games and
 * one for other games. Both containers share one pool of ApplicationView instances. A caller opens
 * the window, which frees every pooled view, then adds each app to one of the lists. Clicks on any
 * view's settings, sign-out, open or install controls are re-raised as this window's events, the
 * last two carrying the app id.
 */
using System;
using UnityEngine;

namespace BackOfficeSDK
{
    internal class MainWindow : Window, IMainWindow
    {
        public event Action SettingsButtonClickEvent;
        public event Action SignOutButtonClickEvent;
        public event Action<short> OpenAppButtonClickEvent;
        public event Action<short> InstallButtonClickEvent;

        [SerializeField]
        private ApplicationView _viewAppPrefab;

        [SerializeField]
        private RectTransform _myGamesContainer;

        [SerializeField]
        private RectTransform _otherGamesContainer;

        private ObjectPool<ApplicationView> _viewAppPool;

        public override void Open()
        {
            base.Open();

            // Returning all views to the pool means each open rebuilds the lists from the AddTo
            // calls that follow, instead of appending to the previous content.
            _viewAppPool.FreeAll();
        }

        public void AddToMyApps(UserApplicationData app, ApplicationType appType)
        {
            var view = _viewAppPool.GetFreeOrCreateNew(_myGamesContainer);

            view.SetAppData(app, appType);
        }

        public void AddToOtherApps(UserApplicationData app, ApplicationType appType)
        {
            var view = _viewAppPool.GetFreeOrCreateNew(_otherGamesContainer);

            view.SetAppData(app, appType);
        }

        private void Awake()
        {
            // Handlers are attached in the creation callback rather than in each Add call, so a
            // view reused by the pool keeps the subscriptions from its creation instead of gaining
            // new ones.
            _viewAppPool = new ObjectPool<ApplicationView>(p =>
            {
                // New views are parented to the container passed to GetFreeOrCreateNew, keeping
                // the prefab's local transform relative to that container.
                var view = Instantiate(_viewAppPrefab, p, false);
                view.SettingsButtonClickEvent += SettingsButtonClick;
                view.SignOutButtonClickEvent += SignOutButtonClick;
                view.OpenAppButtonClickEvent += OpenAppButtonClick;
                view.InstallButtonClickEvent += InstallButtonClick;

                return view;
            });
        }

        private void SettingsButtonClick()
        {
            if (SettingsButtonClickEvent != null)
            {
                SettingsButtonClickEvent();
            }
        }

        private void SignOutButtonClick()
        {
            if (SignOutButtonClickEvent != null)
            {
                SignOutButtonClickEvent();
            }
        }

        private void OpenAppButtonClick(short appId)
        {
            if (OpenAppButtonClickEvent != null)
            {
                OpenAppButtonClickEvent(appId);
            }
        }

        private void InstallButtonClick(short appId)
        {
            if (InstallButtonClickEvent != null)
            {
                InstallButtonClickEvent(appId);
            }
        }
    }


}
