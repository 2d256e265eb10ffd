using System;
using UnityEngine;
using UnityEngine.UI;

namespace BackOfficeSDK
{
    /// <summary>
    /// Shows an error the server reported, with its code and message.
    /// </summary>
    internal class ErrorWindow : Window, IErrorWindow
    {
        public event Action CloseButtonClickEvent;

        [SerializeField]
        private Text _errorCodeTextElement;

        [SerializeField]
        private Text _errorMessageTextElement;

        [SerializeField]
        private Button _closeButton;

        /// <summary>
        /// This only sets the text. Opening the window is left to the caller.
        /// </summary>
        public void UpdateText(int code, string msg)
        {
            _errorCodeTextElement.text = code.ToString();
            _errorMessageTextElement.text = msg;
        }

        private void Awake()
        {
            // The listener is added once per instance in Awake.
            _closeButton.onClick.AddListener(CloseButtonClick);
        }

        private void CloseButtonClick()
        {
            if (CloseButtonClickEvent != null)
            {
                CloseButtonClickEvent();
            }
        }
    }
}
