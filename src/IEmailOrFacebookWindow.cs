using System;

namespace BackOfficeSDK
{
    internal interface IEmailOrFacebookWindow : IWindow
    {
        event Action ConnectViaEmailButtonClickEvent;

        IAuthView AuthView { get; }

        /// <summary>
        /// This locks only the e-mail button, and AuthView locks its own buttons.
        /// </summary>
        void EnableButtons(bool value);
    }
}
