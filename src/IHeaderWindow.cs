using System;

namespace BackOfficeSDK
{
    internal interface IHeaderWindow : IWindow
    {
        event Action BackButtonClickEvent;
        event Action QuitButtonClickEvent;

        void ShowBackButton();
        void HideBackButton();
        /// <summary>
        /// UpdateEmail also shows the e-mail field again after HideEmail.
        /// </summary>
        void UpdateEmail(string email);
        void HideEmail();
    }
}
