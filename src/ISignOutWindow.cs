/*
 * Declares the sign-out window: a cancel click, two sign-out clicks that each carry a flag, an
 * e-mail display and a loading state.
 */
using System;

namespace BackOfficeSDK
{
    internal interface ISignOutWindow : IWindow
    {
        event Action CancelButtonClickEvent;
        event Action<bool> SignOutButtonClickEvent;
        event Action<bool> SignOutAllDevicesButtonClickEvent;

        void UpdateEmail(string email);
        void StartSignOutLoading();
        void FinishSignOutLoading();
    }
}
