using System;

namespace BackOfficeSDK
{
    internal interface ICodeEnteringWindow : IWindow
    {
        event Action CancelButtonClickEvent;
        /// <summary>
        /// The code arrives parsed. Text that isn't a uint never raises this event.
        /// </summary>
        event Action<uint> SubmitCodeButtonClickEvent;

        void UpdateEmail(string email);
        void StartCodeSubmitLoading();
        void FinishCodeSubmitLoading();
    }
}
