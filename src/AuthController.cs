/*
 * Runs the overlay's Facebook and Apple sign-in buttons. Enable subscribes to the view's click
 * events and Disable removes the same handlers. Facebook goes token request, then server
 * FacebookAuth, then, if the server returns a session token, GetMyUser and AuthSuccess. If it
 * returns only a link token, the listener gets FacebookNotLinked instead. Apple goes token
 * request, then server AppleAuth, then AuthSuccess. IsBusy blocks a second flow while one runs,
 * and every ending path, including errors, clears it and stops both loading indicators.
 */
using BackOfficeSDK;
using UnityEngine;

namespace BackOfficeSDK
{
	internal class AuthController
	{
		private readonly OverlayController _overlay;
		private readonly IAuthView _view;
		private readonly IAuthControllerListener _listener;

		public AuthController(OverlayController overlay, IAuthView view, IAuthControllerListener listener)
		{
			_overlay = overlay;
			_view = view;
			_listener = listener;
		}

		/// <summary>
		/// True from a flow's start handler until its finish handler. Any click arriving in between
		/// is dropped.
		/// </summary>
		public bool IsBusy { get; private set; }

		public void Enable()
		{
			// Apple button visibility is settled once per Enable from the sign-in service's
			// support check.
			_view.UpdateAppleButtonVisibility(IsAppleSignInSupported());
			_view.ConnectViaFacebookButtonClickEvent += OnConnectViaFacebookButtonClick;
			_view.ConnectViaAppleButtonClickEvent += OnConnectViaAppleButtonClick;
		}

		/// <summary>
		/// Each Enable adds one subscription per event, so Enable and Disable should be called in
		/// pairs.
		/// </summary>
		public void Disable()
		{
			_view.ConnectViaFacebookButtonClickEvent -= OnConnectViaFacebookButtonClick;
			_view.ConnectViaAppleButtonClickEvent -= OnConnectViaAppleButtonClick;
		}

		public void UpdateVisibility(bool value)
		{
			_view.UpdateVisibility(value);
		}

		private void OnConnectViaFacebookButtonClick()
		{
			if(IsBusy)
			{
				return;
			}
			OnStartFacebookAuthRequest();
			var tokenRequestController = _overlay.CreateFacebookTokenRequestController();
			tokenRequestController.Done(OnFacebookTokenReceived);
		}

		private void OnFacebookTokenReceived(FacebookTokenResponse response)
		{
			// A null token means the Facebook login produced nothing usable, so loading ends
			// without any server call.
			if (response.token != null)
			{
				var request = _overlay.elrerioIdService.Server.FacebookAuth(response.token);
				var requestController = _overlay.CreateServerRequestController(request);
				requestController.Done(OnFacebookAuthRequestCompleted);
			}
			else
			{
				OnFinishFacebookAuthRequest();
			}
		}

		private void OnFacebookAuthRequestCompleted(ServerResponse<FacebookAuthResponseData> response)
		{
			if (response.isError)
			{
				OnFinishFacebookAuthRequest();
			}
			else if (response.data.token != null)
			{
				GetMyUser(response.data.token);
			}
			else
			{
				OnFinishFacebookAuthRequest();
				_listener.FacebookNotLinked(response.data.linkToken);
			}
		}

		private void GetMyUser(string token)
		{
			var request = _overlay.elrerioIdService.Server.GetMyUser(token);
			var requestController = _overlay.CreateServerRequestController(request);
			requestController.Done(OnMyUserRequestCompleted);
		}

		private void OnMyUserRequestCompleted(ServerResponse<UserResponseData> response)
		{
			// Loading is finished before the result is reported, so the listener sees an idle
			// controller; a failed user request ends quietly.
			OnFinishFacebookAuthRequest();

			if (!response.isError)
			{
				_listener.AuthSuccess(response.data);
			}
		}

		private void OnStartFacebookAuthRequest()
		{
			IsBusy = true;
			_view.StartFacebookAuthLoading();
			_listener.StartAuthLoading();
		}

		private void OnFinishFacebookAuthRequest()
		{
			IsBusy = false;
			_view.FinishFacebookAuthLoading();
			_listener.FinishAuthLoading();
		}


		private void OnConnectViaAppleButtonClick()
		{
			if (IsBusy)
			{
				return;
			}

			// Also checked on click because the sign-in service throws when Apple sign-in is
			// unsupported.
			if (!IsAppleSignInSupported())
			{
				return;
			}

			OnStartAppleAuthRequest();
			var tokenRequestController = _overlay.CreateAppleSignInRequestController();
			tokenRequestController.Done(OnAppleTokenReceived);
		}

		private void OnAppleTokenReceived(AppleSignInResponse response)
		{
			if (response.isError)
			{
				OnFinishAppleAuthRequest();
			}
			else
			{
				var request = _overlay.elrerioIdService.Server.AppleAuth(response.token);
				var requestController = _overlay.CreateServerRequestController(request);
				requestController.Done(OnAppleAuthRequestCompleted);
			}
		}

		private void OnAppleAuthRequestCompleted(ServerResponse<UserResponseData> response)
		{
			// As with Facebook, a server error ends loading without a callback to the listener.
			OnFinishAppleAuthRequest();
			if (!response.isError)
			{
				_listener.AuthSuccess(response.data);
			}
		}

		private void OnStartAppleAuthRequest()
		{
			IsBusy = true;
			_view.StartAppleAuthLoading();
			_listener.StartAuthLoading();
		}

		private void OnFinishAppleAuthRequest()
		{
			IsBusy = false;
			_view.FinishAppleAuthLoading();
			_listener.FinishAuthLoading();
		}

		private bool IsAppleSignInSupported()
		{
			return _overlay.elrerioIdService.appleSignInService.IsSupported();
		}
	}
}
