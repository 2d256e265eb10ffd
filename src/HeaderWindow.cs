using System;
using UnityEngine;
using UnityEngine.UI;

namespace BackOfficeSDK
{
    /// <summary>
    /// Bar above the window states with back, quit and the signed-in e-mail.
    /// </summary>
    internal class HeaderWindow : Window, IHeaderWindow
    {
        public event Action BackButtonClickEvent;
        public event Action QuitButtonClickEvent;

        [SerializeField]
        private Button _backButton;

        [SerializeField]
        private Button _quitButton;

        [SerializeField]
        private Text _emailTextField;

        public void ShowBackButton()
        {
            // Showing and hiding works by activating the object, so a hidden back button can't be
            // clicked.
            _backButton.gameObject.SetActive(true);
        }

        public void HideBackButton()
        {
            _backButton.gameObject.SetActive(false);
        }

        public void UpdateEmail(string email)
        {
            _emailTextField.text = email;
            // Setting an e-mail also shows the field again after HideEmail. An empty string still
            // shows an empty field.
            _emailTextField.gameObject.SetActive(true);
        }

        public void HideEmail()
        {
            _emailTextField.gameObject.SetActive(false);
        }

        private void Awake()
        {
            // Both listeners are added once per instance in Awake.
            _backButton.onClick.AddListener(BackButtonClick);
            _quitButton.onClick.AddListener(QuitButtonClick);
        }

        private void BackButtonClick()
        {
            if (BackButtonClickEvent != null)
            {
                BackButtonClickEvent();
            }
        }

        private void QuitButtonClick()
        {
            if (QuitButtonClickEvent != null)
            {
                QuitButtonClickEvent();
            }
        }
    }
}
