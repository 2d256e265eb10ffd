/*
 * Settings window showing the current app's title and icon, plus one button per linked external
 * service, grouped by service type. Each configured type gets its own ServiceButtonsPool, built in
 * Awake from the serialized prefab list. A button with null ServiceData acts as the link button
 * for its type, and a button with data stands for a linked service. Open frees the pools,
 * UpdateServices fills the shared container, and AddService, RemoveService and the loading methods
 * then find buttons by type and data. Link and unlink clicks surface as events carrying the type
 * string or the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BackOfficeSDK
{
    internal class SettingsWindow : Window, ISettingsWindow
    {
        public event Action<string> LinkServiceButtonClickEvent;
        public event Action<UserServiceData> UnlinkServiceButtonClickEvent;

        [SerializeField]
        private Text _appTextElement;

        [SerializeField]
        private ApplicationIconView _iconView;

        [Serializable]
        private class ServiceButtonPrefabInfo
        {
            /// <summary>
            /// The type string also serves as the key of the pool built from this entry.
            /// </summary>
            public string type;
            public ServiceButtonView prefab;
        }

        [SerializeField]
        private ServiceButtonPrefabInfo[] _serviceButtonPrefabInfos;

        [SerializeField]
        private RectTransform _buttonsContainer;

        private ServiceButtonsPool[] _serviceButtonsPools;

        public override void Open()
        {
            base.Open();

            for (int i = 0; i < _serviceButtonsPools.Length; ++i)
            {
                _serviceButtonsPools[i].FreeAll();
            }
        }

        public void UpdateMyApp(UserApplicationData myApp)
        {
            _appTextElement.text = myApp.title;

            _iconView.SetIconUrl(myApp.iconUrl);
        }

        public void UpdateServices(List<UserServiceData> services, List<string> supportedServiceTypes)
        {
            // Pools are visited in the order of the serialized prefab list, and types absent from
            // supportedServiceTypes get no buttons at all.
            for (int i = 0; i < _serviceButtonsPools.Length; ++i)
            {
                var type = _serviceButtonsPools[i].serviceType;
                if (supportedServiceTypes.Contains(type) == false)
                {
                    continue;
                }

                var buttonPool = _serviceButtonsPools[i];
                var servicesOfType = services.Where(x => type.Equals(x.type)).ToList();

                // Example: with two linked services of type A and none of type B, this yields
                // buttons A1 and A2, then one empty B link button.
                if (servicesOfType.Count == 0)
                {
                    // Add service creation button to the end of service buttons at same type
                    var button = buttonPool.GetFreeOrCreateNew(_buttonsContainer);
                    button.UpdateService(null);
                    button.transform.SetAsLastSibling();
                }
                else
                {
                    for (int j = 0; j < servicesOfType.Count; ++j)
                    {
                        var button = buttonPool.GetFreeOrCreateNew(_buttonsContainer);
                        button.UpdateService(servicesOfType[j]);
                        // Moving each button to the end makes the container order follow this
                        // loop, even when a reused button sat at an earlier position.
                        button.transform.SetAsLastSibling();
                    }
                }
            }
        }

        /// <summary>
        /// Fills the type's button that has no service data, turning that link button into a
        /// linked-service button.
        /// </summary>
        public void AddService(UserServiceData service)
        {
            var buttonView = GetButtonView(service.type, null);

            buttonView.UpdateService(service);
        }

        public void RemoveService(UserServiceData service)
        {
            var buttonsPool = GetButtonsPool(service.type);
            var buttonView = GetButtonView(service.type, service);
            // Example: with A1 and A2 active, removing A2 returns its button to the pool; removing
            // A1 afterwards resets its button to null data, so the type keeps one link button.
            if (buttonsPool.GetActiveObjectsCount() > 1)
            {
                buttonsPool.FreeObject(buttonView);
            }
            else
            {
                buttonView.UpdateService(null);
            }
        }

        /// <summary>
        /// Link loading targets the type's button without service data, while unlink loading
        /// targets the button holding that service; buttons in every pool are disabled meanwhile.
        /// </summary>
        public void StartLinkLoading(string serviceType)
        {
            var view = GetButtonView(serviceType, null);
            view.ShowLoader();

            EnableButtons(false);
        }

        public void FinishLinkLoading(string serviceType)
        {
            var view = GetButtonView(serviceType, null);
            view.HideLoader();

            EnableButtons(true);
        }

        public void StartUnlinkLoading(UserServiceData service)
        {
            var view = GetButtonView(service.type, service);
            view.ShowLoader();

            EnableButtons(false);
        }

        public void FinishUnlinkLoading(UserServiceData service)
        {
            var view = GetButtonView(service.type, service);
            view.HideLoader();

            EnableButtons(true);
        }

        private void Awake()
        {
            // Pools are index-aligned with _serviceButtonPrefabInfos.
            _serviceButtonsPools = new ServiceButtonsPool[_serviceButtonPrefabInfos.Length];

            for (int i = 0;i < _serviceButtonPrefabInfos.Length; ++i)
            {
                // type and prefab are declared inside the loop body, so each creation callback
                // captures its own entry's values rather than those of the last entry.
                var type = _serviceButtonPrefabInfos[i].type;
                var prefab = _serviceButtonPrefabInfos[i].prefab;

                _serviceButtonsPools[i] = new ServiceButtonsPool(type, p =>
                {
                    var button = Instantiate(prefab, p, false);
                    // The link handler passes the captured pool type, whereas the unlink handler
                    // forwards the service data sent by the button.
                    button.LinkButtonClickEvent += () => LinkButtonClick(type);
                    button.UnlinkButtonClickEvent += UnlinkButtonClick;

                    return button;
                });
            }
        }

        private ServiceButtonView GetButtonView(string serviceType, UserServiceData serviceData)
        {
            var pool = GetButtonsPool(serviceType);
            // Uses == on the service data, so passing null finds the pool's active link button.
            return pool.FindActiveObject(a => a.ServiceData == serviceData);
        }

        private ServiceButtonsPool GetButtonsPool(string serviceType)
        {
            // The first pool whose type equals the argument wins; an unknown type yields null.
            for (int i = 0; i < _serviceButtonsPools.Length; ++i)
            {
                if (_serviceButtonsPools[i].serviceType == serviceType)
                {
                    return _serviceButtonsPools[i];
                }
            }

            return null;
        }

        private void LinkButtonClick(string serviceType)
        {
            if (LinkServiceButtonClickEvent != null)
            {
                LinkServiceButtonClickEvent(serviceType);
            }
        }

        private void UnlinkButtonClick(UserServiceData service)
        {
            if (UnlinkServiceButtonClickEvent != null)
            {
                UnlinkServiceButtonClickEvent(service);
            }
        }

        private void EnableButtons(bool value)
        {
            for (int i = 0; i < _serviceButtonsPools.Length; ++i)
            {
                foreach (var button in _serviceButtonsPools[i].GetAll())
                {
                    button.EnableButtons(value);
                }
            }
        }
    }
}
