using System;

namespace BackOfficeSDK
{
    internal interface ICanvasWindow : IWindow
    {
        event Action QuitButtonClickEvent;
        /// <summary>
        /// Despite its name, this event comes from the Escape key, not from a button.
        /// </summary>
        event Action EscapeButtonClickEvent;
        event Action OverlayButtonClickEvent;

        void UpdateOverlayButtonVisibility(bool value);
        void UpdateBlackScreenVisibility(bool value);
    }
}
