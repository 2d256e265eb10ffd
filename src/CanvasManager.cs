/*
 * Hands out a window manager that matches the current screen orientation. Each manager is built
 * lazily with a portrait or landscape resource mapper and then cached, so switching orientation
 * back and forth reuses the same two managers. Each manager also gets a predicate that answers
 * from the auth-button count and the screen's aspect ratio.
 */
using UnityEngine;

namespace BackOfficeSDK
{
	internal class CanvasManager : ICanvasManager
	{
		private IWindowManager _landscapeWindowManager;
		private IWindowManager _portraitWindowManager;
		
		IWindowManager ICanvasManager.GetCurrentWindowManager()
		{
			// A square screen counts as landscape.
			if (Screen.height > Screen.width)
			{
				return GetOrCreatePortraitWindowManager();
			}
			return GetOrCreateLandscapeWindowManager();
		}

		private IWindowManager GetOrCreateLandscapeWindowManager()
		{
			if (_landscapeWindowManager == null)
			{
				var mapper = new ResourceMapperLandscape();
				var loader = new ResourceLoader(mapper);
				_landscapeWindowManager = new WindowManager(loader, LoginScreenSplitLandscapePredicate);
			}
			return _landscapeWindowManager;
		}
		
		private IWindowManager GetOrCreatePortraitWindowManager()
		{
			if (_portraitWindowManager == null)
			{
				var mapper = new ResourceMapperPortrait();
				var loader = new ResourceLoader(mapper);
				_portraitWindowManager = new WindowManager(loader, LoginScreenSplitPortraitPredicate);
			}
			return _portraitWindowManager;
		}

		private bool LoginScreenSplitLandscapePredicate(int authButtonsCount)
		{
			// Example: 1920x1080 gives about 1.78, which is true for one button; 1024x768 gives
			// about 1.33, which is false for two; any other count gives true.
			switch (authButtonsCount)
			{
				case 1:
					{
						float aspectRatio = (float)Screen.width / Screen.height;
						return aspectRatio > 1.5f;
					}
				case 2:
					{
						float aspectRatio = (float)Screen.width / Screen.height;
						return aspectRatio > 1.35f;
					}
				default:
					{
						return true;
					}
			}
		}
		
		private bool LoginScreenSplitPortraitPredicate(int authButtonsCount)
		{
			switch (authButtonsCount)
			{
				case 1:
				{
					float aspectRatio = (float)Screen.width / Screen.height;
					// Example: 1080x1920 gives 0.5625, which is true; 1080x2400 gives 0.45, which
					// is false.
					return aspectRatio > 0.5f;
				}
			}
			return true;
		}
	}
}
