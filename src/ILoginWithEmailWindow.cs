using System;

namespace BackOfficeSDK
{
    internal interface ILoginWithEmailWindow : IWindow
    {
        event Action CancelButtonClickEvent;
        event Action<string> SubmitEmailButtonClickEvent;

        IAuthView AuthView { get; }

        void UpdateEmail(string email);
        void UpdateFacebookLoginErrorStatus(bool value);
        void UpdateBackButtonVisibility(bool value);
        void StartEmailSubmitLoading();
        void FinishEmailSubmitLoading();
        void EnableButtons(bool value);
    }
}
