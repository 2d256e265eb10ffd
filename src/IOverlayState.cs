namespace BackOfficeSDK
{
    internal interface IOverlayState
    {
        void OnEnterState(OverlayController overlay);
        void OnExitState();
        IPromise GetExitPromise();
    }
}
