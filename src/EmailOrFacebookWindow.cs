using System;
using UnityEngine;
using UnityEngine.UI;

namespace BackOfficeSDK
{
    /// <summary>
    /// Split login screen: e-mail on one button, the social sign-ins in its AuthView.
    /// </summary>
    internal class EmailOrFacebookWindow : Window, IEmailOrFacebookWindow
    {
        public event Action ConnectViaEmailButtonClickEvent;

        [SerializeField]
        private Button _connectViaEmailButton;

        [SerializeField]
        private AuthView _authView;

        /// <summary>
        /// The serialized view is exposed through its interface, so states don't depend on the
        /// component type.
        /// </summary>
        public IAuthView AuthView { get { return _authView; } }

        /// <summary>
        /// This locks only the e-mail button. The social buttons lock through AuthView's own
        /// loading calls.
        /// </summary>
        public void EnableButtons(bool value)
        {
            _connectViaEmailButton.interactable = value;
        }

        private void Awake()
        {
            _connectViaEmailButton.onClick.AddListener(ConnectViaEmailButtonClick);
        }

        private void ConnectViaEmailButtonClick()
        {
            if (ConnectViaEmailButtonClickEvent != null)
            {
                ConnectViaEmailButtonClickEvent();
            }
        }
    }
}
