using System;

namespace BackOfficeSDK
{
    internal interface IPromise
    {
        IPromise Done(Action callback);
    }

    internal interface IPromise<T> : IPromise
    {
        /// <summary>
        /// A callback with a parameter gets the value, and one without gets only the completion.
        /// </summary>
        IPromise<T> Done(Action<T> callback);
    }
}
