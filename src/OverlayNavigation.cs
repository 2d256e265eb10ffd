/*
 * Holds the current overlay state and moves between states: the old state exits, and the next one
 * enters only when the old one's exit promise resolves.
 */
namespace BackOfficeSDK
{
    internal class OverlayNavigation
    {
        private readonly OverlayController _overlay;
        private IOverlayState _state;

        public OverlayNavigation(OverlayController overlay)
        {
            _overlay = overlay;
        }

        public void Start(IOverlayState initialState)
        {
            _state = initialState;
            _state.OnEnterState(_overlay);
        }

        public void Transition(IOverlayState nextState)
        {
            _state.OnExitState();
            IPromise statePromise = _state.GetExitPromise();
            _state = nextState;

            // The callback reads _state when the promise resolves, so if Stop has set it to null
            // by then, no state is entered.
            statePromise.Done(() => _state?.OnEnterState(_overlay));
        }

        public void Stop()
        {
            _state.OnExitState();
            _state = null;
        }
    }
}
