/*
 * Base behaviour the other windows extend. Open activates the GameObject and plays an optional
 * open animation, Close plays an optional close animation before deactivating, and ForceClose
 * deactivates at once. _isOpen guards against repeated calls. Two promises per opening let callers
 * wait for the open animation to end or for the window to be disabled.
 */
using UnityEngine;
using UnityEngine.Events;

namespace BackOfficeSDK
{
    internal class Window : MonoBehaviour, IWindow
    {
        [SerializeField]
        private WindowAnimatorController _animatorController;

        [SerializeField]
        private UnityEvent _onOpen;
        private bool _isOpen;
        private Promise _openAnimationPromise;
        private Promise _disablePromise;

        public virtual void Open()
        {
            if (_isOpen == true)
            {
                return;
            }
            _isOpen = true;

            // Each open creates fresh promises, so callers waiting on an earlier opening are not
            // resolved by this one; both getters return null before the first Open.
            _openAnimationPromise = new Promise();
            _disablePromise = new Promise();

            gameObject.SetActive(true);

            if (_animatorController != null)
            {
                _animatorController.PlayOpenAnimation(OpenAnimationFinish);
            }
            else
            {
                OpenAnimationFinish();
            }

            if(_onOpen != null)
            {
                _onOpen.Invoke();
            }
        }

        public void Close()
        {
            if (_isOpen == false)
            {
                return;
            }
            _isOpen = false;

            if (_animatorController != null)
            {
                // Disable runs as the animation callback and checks _isOpen again, so reopening
                // during the close animation keeps the window active.
                _animatorController.PlayCloseAnimation(Disable);
            }
            else
            {
                Disable();
            }
        }

        public void ForceClose()
        {
            _isOpen = false;

            if (_animatorController != null)
            {
                _animatorController.StopAnimation();
            }
            Disable();
        }

        public IPromise GetOpenAnimationPromise()
        {
            return _openAnimationPromise;
        }

        public IPromise GetDisablePromise()
        {
            return _disablePromise;
        }

        private void Disable()
        {
            if (_isOpen == false)
            {
                gameObject.SetActive(false);

                // Null-conditional because ForceClose can run before any Open has created the
                // promise.
                _disablePromise?.Resolve();
            }
        }

        private void OpenAnimationFinish()
        {
            _openAnimationPromise.Resolve();
        }

        private void OnDisable()
        {
            // When a deactivated parent disables this object, activeSelf is still true; turning it
            // off here keeps the window hidden once the parent is active again.
            if(gameObject.activeSelf == true)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
