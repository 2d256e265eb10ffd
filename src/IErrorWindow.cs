using System;

namespace BackOfficeSDK
{
    internal interface IErrorWindow : IWindow
    {
        event Action CloseButtonClickEvent;

        /// <summary>
        /// The code and message shown come from the server's ErrorData.
        /// </summary>
        void UpdateText(int code, string msg);
    }
}
