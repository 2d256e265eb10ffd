using System;

namespace BackOfficeSDK
{
    internal interface IAccountSelectionWindow : IWindow
    {
        /// <summary>
        /// Each event carries the e-mail of the row that was clicked.
        /// </summary>
        event Action<string> SelectAccountButtonClickEvent;
        event Action<string> RemoveAccountButtonClickEvent;
        event Action ConnectAccountButtonClickEvent;

        void AddSavedAccount(string email);
        void RemoveSavedAccount(string email);
        void StartAccountLoading(string email);
        void FinishAccountLoading(string email);
    }
}
