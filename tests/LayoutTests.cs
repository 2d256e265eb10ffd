/*
 * Tests language loading and how the screen size picks the login layout: whether the login screen
 * splits for one, two or three buttons, and which canvas and windows appear on landscape and
 * portrait screens.
 */
using UnityEngine;
using Xunit;

namespace BackOfficeSDK.Tests;

public class LayoutTests : SdkTest
{
	[Fact]
	public void Localization_KnownLanguageLoads_UnknownIsRefused_TitlesAreLocalized()
	{
		Assert.False(DorberoId.SetLanguage("xx"));
		Assert.True(DorberoId.SetLanguage("EN"));
		Init();
		Show();
		Assert.Contains("Sign in", Texts());
		Assert.Contains("Account", Texts());
		Assert.DoesNotContain(Texts(), text => text.StartsWith("#"));
	}

	[Theory]
	[InlineData(1920, 1080, true, true)]
	[InlineData(1440, 1000, false, true)]
	[InlineData(1024, 768, false, false)]
	[InlineData(720, 1280, true, true)]
	[InlineData(600, 1280, false, true)]
	public void SplitPredicates_FollowScreenRatioAndButtonCount(int width, int height, bool splitsOne, bool splitsTwo)
	{
		// The resolution is set before the CanvasManager is created, so the window manager is
		// chosen from it; e.g. 1024x768 splits neither one nor two buttons, yet three buttons
		// always split.
		Screen.SetResolution(width, height, true);
		var windows = ((ICanvasManager)new CanvasManager()).GetCurrentWindowManager();
		Assert.Equal(splitsOne, windows.ShouldLoginScreenBeSplitted(1));
		Assert.Equal(splitsTwo, windows.ShouldLoginScreenBeSplitted(2));
		Assert.True(windows.ShouldLoginScreenBeSplitted(3));
	}

	[Fact]
	public void LoginScreen_UnsplitOnNarrowLandscape_PortraitCanvasOnPortrait()
	{
		// At 1024x768 the login is not split, so the e-mail form and Facebook button share
		// LoginWithEmail instead of the choice window; 720x1280 switches to the portrait canvas,
		// where the choice window appears.
		Restart(RuntimePlatform.LinuxEditor, 1024, 768);
		Init();
		Show();
		Assert.True(Shows("LoginWithEmail"));
		Assert.True(Shows("connectViaFacebookButton"));
		Assert.False(Shows("EmailOrFBConnection"));

		Restart(RuntimePlatform.LinuxEditor, 720, 1280);
		Init();
		Show();
		Assert.True(Shows("UICanvas Portrait(Clone)"));
		Assert.True(Shows("Window - Head Portrait(Clone)"));
		Assert.True(Shows("EmailOrFBConnection"));
	}
}
