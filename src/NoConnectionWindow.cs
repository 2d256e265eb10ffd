/*
 * No-connection window that re-raises its retry and close button clicks as events for whatever
 * controls it. SetCancelable(false) hides the close button, leaving retry as the only action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BackOfficeSDK
{
    internal class NoConnectionWindow : Window, INoConnectionWindow
    {
        public event Action RetryButtonClickEvent;
        public event Action CloseButtonClickEvent;

        [SerializeField]
        private Button _retryButton;

        [SerializeField]
        private Button _closeButton;

        public void SetCancelable(bool value)
        {
            _closeButton.gameObject.SetActive(value);
        }

        private void Awake()
        {
            _retryButton.onClick.AddListener(RetryButtonClick);
            _closeButton.onClick.AddListener(CloseButtonClick);
        }

        /// <summary>
        /// With no subscriber the click is ignored.
        /// </summary>
        private void RetryButtonClick()
        {
            if (RetryButtonClickEvent != null)
            {
                RetryButtonClickEvent();
            }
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
