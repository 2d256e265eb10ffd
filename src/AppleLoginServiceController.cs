/*
 * Facebook's counterpart for Sign in with Apple as an ILoginServiceController. The link token
 * comes from an Apple sign-in run through the overlay, and linking and unlinking are server
 * requests wrapped by the overlay's request controller. Unlinking passes the "appleid" service
 * type so the server knows which service to drop.
 */
namespace BackOfficeSDK
{
	internal class AppleLoginServiceController : ILoginServiceController
	{
		private readonly OverlayController _overlay;

		public AppleLoginServiceController(OverlayController overlay)
		{
			_overlay = overlay;
		}

		public string GetServiceType()
		{
			return DorberoIdConstants.SERVICE_TYPE_APPLE_ID;
		}

		/// <summary>
		/// Bridges the sign-in response to a plain string promise. An error response never sets its
		/// token field, so a failed or cancelled sign-in resolves this promise with null rather
		/// than failing it.
		/// </summary>
		public IPromise<string> GetLinkToken()
		{
			Promise<string> tokenPromise = new Promise<string>();
			var requestController = _overlay.CreateAppleSignInRequestController();
			requestController.Done((AppleSignInResponse response) =>
			{
				tokenPromise.Resolve(response.token);
			});
			return tokenPromise;
		}

		public IPromise<ServerResponse<UserServiceData>> LinkService(string linkToken)
		{
			var request = _overlay.elrerioIdService.Server.LinkApple(linkToken);
			return _overlay.CreateServerRequestController(request);
		}

		/// <summary>
		/// Explicit interface implementation, so it can only be called through an
		/// ILoginServiceController reference.
		/// </summary>
		IPromise<ServerResponse<object>> ILoginServiceController.UnlinkService(string id)
		{
			var request = _overlay.elrerioIdService.Server.UnlinkService(id, GetServiceType());
			return _overlay.CreateServerRequestController(request);
		}
	}
}
