using System;

namespace BackOfficeSDK
{
    internal interface INoConnectionWindow : IWindow
    {
        event Action RetryButtonClickEvent;
        event Action CloseButtonClickEvent;

        void SetCancelable(bool value);
    }
}
