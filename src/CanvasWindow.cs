using System;
using UnityEngine;
using UnityEngine.UI;

namespace BackOfficeSDK
{
    /// <summary>
    /// Root of the overlay that holds every window. It raises quit for its background button and
    /// for the Escape key, and carries the overlay button and the black screen.
    /// </summary>
    internal class CanvasWindow : Window, ICanvasWindow
    {
        public event Action QuitButtonClickEvent;
        public event Action EscapeButtonClickEvent;
        public event Action OverlayButtonClickEvent;

        [SerializeField]
        private Button _backgroundQuitButton;

        [SerializeField]
        private Button _overlayButton;

        [SerializeField]
        private GameObject _blackScreen;

        public void UpdateOverlayButtonVisibility(bool value)
        {
            _overlayButton.gameObject.SetActive(value);
        }

        public void UpdateBlackScreenVisibility(bool value)
        {
            _blackScreen.SetActive(value);
        }

        private void Awake()
        {
            _backgroundQuitButton.onClick.AddListener(QuitButtonClick);
            _overlayButton.onClick.AddListener(OverlayButtonClick);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && EscapeButtonClickEvent != null)
            {
                EscapeButtonClickEvent();
            }
        }

        private void QuitButtonClick()
        {
            if (QuitButtonClickEvent != null)
            {
                QuitButtonClickEvent();
            }
        }

        private void OverlayButtonClick()
        {
            if (OverlayButtonClickEvent != null)
            {
                OverlayButtonClickEvent();
            }
        }
    }
}
