/*
 * Enumerates window callback kinds: Retry and Close.
 */
namespace BackOfficeSDK
{
    internal enum WindowCallbackType
    {
        Retry,
        Close
    }
}
