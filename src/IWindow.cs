/*
 * Declares opening, closing, forced closing and promises for animation states.
 */
namespace BackOfficeSDK
{
    internal interface IWindow
    {
        void Open();
        void Close();
        void ForceClose();
        IPromise GetOpenAnimationPromise();
        IPromise GetDisablePromise();
    }
}
