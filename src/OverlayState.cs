/*
 * Base of every overlay state. It keeps the controller passed at entry and an exit promise that
 * navigation waits on before entering the next state. It also holds the routing for a player
 * without a usable account: to account selection when saved e-mails exist, otherwise to the split
 * login screen or the e-mail form.
 */
namespace BackOfficeSDK
{
    internal abstract class OverlayState : IOverlayState
    {
        protected OverlayController _overlay;
        /// <summary>
        /// States are created anew for each transition, so each promise belongs to one state object
        /// and is resolved for its single exit.
        /// </summary>
        protected Promise _exitPromise = new Promise();

        protected OverlayState()
        {
        }

        public virtual void OnEnterState(OverlayController overlay)
        {
            _overlay = overlay;
        }

        public virtual void OnExitState()
        {
            // The default exit finishes at once; states that close a window with an animation
            // resolve the promise later instead.
            _exitPromise.Resolve();
        }

        public IPromise GetExitPromise()
        {
            return _exitPromise;
        }

        protected void ProcessExpiredTokenCase()
        {
            // The stored account is removed first, and then the not-registered route is chosen
            // from the saved e-mails.
            _overlay.elrerioIdService.RemoveAccount();
            TransitionToNotRegisteredState();
        }

        protected void TransitionToNotRegisteredState()
        {
            if(_overlay.elrerioIdService.LocalStorage.GetSavedEmailsCount() > 0)
            {
                _overlay.Transition(new AccountSelectionWindowState());
            }
            else
            {
                TransitionToLoginState();
            }
        }

        protected void TransitionToLoginState()
        {
            if(_overlay.ShouldLoginScreenBeSplitted())
            {
                _overlay.Transition(new EmailOrFacebookWindowState());
            }
            else
            {
                _overlay.Transition(new LoginWithEmailWindowState(null, null));
            }
        }
    }
}
