/*
 * Facebook's ILoginServiceController. The link token comes from the overlay's Facebook token
 * request, and linking and unlinking are server requests. After a successful unlink, the overlay
 * is told the Facebook link is gone.
 */
namespace BackOfficeSDK
{
	internal class FacebookLoginServiceController : ILoginServiceController
	{
		private readonly OverlayController _overlay;

		public FacebookLoginServiceController(OverlayController overlay)
		{
			_overlay = overlay;
		}

		public string GetServiceType()
		{
			return DorberoIdConstants.SERVICE_TYPE_FACEBOOK;
		}

		IPromise<string> ILoginServiceController.GetLinkToken()
		{
			Promise<string> tokenPromise = new Promise<string>();
			var requestController = _overlay.CreateFacebookTokenRequestController();
			requestController.Done((FacebookTokenResponse response) =>
			{
				// Resolves with whatever token the Facebook response carries. AuthController
				// treats a null token there as no login.
				tokenPromise.Resolve(response.token);
			});
			return tokenPromise;
		}

		IPromise<ServerResponse<UserServiceData>> ILoginServiceController.LinkService(string linkToken)
		{
			var request = _overlay.elrerioIdService.Server.LinkFacebook(linkToken);
			return _overlay.CreateServerRequestController(request);
		}

		IPromise<ServerResponse<object>> ILoginServiceController.UnlinkService(string id)
		{
			var request = _overlay.elrerioIdService.Server.UnlinkService(id, GetServiceType());
			var requestController = _overlay.CreateServerRequestController(request);
			// The extra Done callback only notifies the overlay; the caller still receives the
			// same request controller and its result.
			requestController.Done(OnUnlinkFacebookRequestCompleted);
			return requestController;
		}

		private void OnUnlinkFacebookRequestCompleted(ServerResponse<object> response)
		{
			if (!response.isError)
			{
				_overlay.OnFacebookUnlinked();
			}
		}
	}
}
