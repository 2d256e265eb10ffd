/*
 * Declares a window whose only addition is an accept-click event.
 */
using System;

namespace BackOfficeSDK
{
    internal interface ISuccessfulConnectionWindow : IWindow
    {
        event Action AcceptButtonClickEvent;
    }
}
