/*
 * Runs a Sign in with Apple login as a promise that starts as soon as it is constructed. If the
 * screen is not in portrait, it covers the UI with the canvas black screen and forces portrait
 * before calling the sign-in service. When the login finishes, it writes back the earlier
 * orientation, switches to auto-rotation and hides the black screen. It then resolves with the
 * service's response.
 */
using AppleAuth.Enums;
using AppleAuth.Interfaces;
using UnityEngine;

namespace BackOfficeSDK
{
    internal class AppleSignInRequestController : Promise<AppleSignInResponse>
    {
	    private readonly IWindowManager _windowManager;
	    private readonly IAppleSignInService _appleSignInService;

	    public AppleSignInRequestController(IWindowManager windowManager, IAppleSignInService appleSignInService)
	    {
		    _windowManager = windowManager;
		    _appleSignInService = appleSignInService;
		    // Sending from the constructor means creating the controller starts the login; nothing
		    // else has to be called.
		    Send();
	    }

	    private void Send()
	    {
		    // The orientation is captured before it is changed, so the completion callback can
		    // restore it and the same test decides whether a restore is needed.
		    var orientationBefore = Screen.orientation;
		    if (orientationBefore != ScreenOrientation.Portrait)
		    {
			    _windowManager.Canvas.UpdateBlackScreenVisibility(true);
			    Screen.orientation = ScreenOrientation.Portrait;
		    }
		    var loginPromise = _appleSignInService.Login();
		    if (orientationBefore != ScreenOrientation.Portrait)
		    {
			    // Registered only when the orientation was changed, so a portrait game never has
			    // its orientation or black screen touched.
			    loginPromise.Done(() =>
			    {
				    Screen.orientation = orientationBefore;
				    Screen.orientation = ScreenOrientation.AutoRotation;
					_windowManager.Canvas.UpdateBlackScreenVisibility(false);
			    });
		    }
		    // The sign-in response, success or error, becomes this controller's result unchanged.
		    loginPromise.Done(Resolve);
	    }
    }
}
