/*
 * Tests initialization and each sign-in route: a guest on first run resumed after restart, the
 * reported init failures, the e-mail code flow, wrong and expired codes, Facebook linked through
 * an e-mail code, a cancelled Facebook login, and Apple sign-in on iPhone.
 */
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BackOfficeSDK.Tests;

public class SignInTests : SdkTest
{
	[Fact]
	public void Init_FirstRunGivesGuest_RestartResumesSavedAccount()
	{
		Init();
		var guest = DorberoId.CurrentAccount;
		Assert.Same(guest, L.Initialized);
		Assert.False(guest.isRegistered);
		Assert.True(DorberoId.IsInitialized);

		Restart();
		var again = new Listener();
		DorberoId.Init(again);
		Run();
		// A new listener after the restart gets the same id and token, read back from the device
		// data.
		Assert.Equal(guest.id, again.Initialized.id);
		Assert.Equal(guest.token, DorberoId.CurrentAccount.token);
	}

	[Fact]
	public void Init_Failures()
	{
		Init();
		// The repeated Init reports its failure at once, before any Run.
		DorberoId.Init(L);
		Assert.Equal("DorberoId has been already initialized", L.Failures.Single());

		// On Android, Init without BackOffice.Init fails and leaves DorberoId uninitialized.
		Restart(RuntimePlatform.Android);
		var listener = new Listener();
		DorberoId.Init(listener);
		Run();
		Assert.Equal("DorberoId requires BackOffice initialization", listener.Failures.Single());
		Assert.False(DorberoId.IsInitialized);

		Restart();
		// With the server down Init reports "Network error"; after the server returns on the same
		// port, the same listener can init again.
		Server.Dispose();
		listener = new Listener();
		DorberoId.Init(listener);
		Run();
		Assert.Equal("Network error", listener.Failures.Single());
		Assert.False(DorberoId.IsInitialized);
		StartServer(Port);
		DorberoId.Init(listener);
		Run();
		Assert.NotNull(listener.Initialized);

		// The private application id of the settings singleton is changed to one the server does
		// not know; finally puts back 1 even if Init throws, so later tests are unaffected.
		var appId = typeof(DorberoSettings).GetField("_applicationId", BindingFlags.Instance | BindingFlags.NonPublic);
		Restart();
		appId.SetValue(DorberoSettings.Instance, (short)99);
		try
		{
			listener = new Listener();
			DorberoId.Init(listener);
			Run();
		}
		finally
		{
			appId.SetValue(DorberoSettings.Instance, (short)1);
		}
		Assert.Equal("Internal error code: 5 message: unknown app", listener.Failures.Single());
	}

	[Fact]
	public void EmailSignIn_CodeLeadsToSuccessfulConnectionThenMain()
	{
		Init();
		var guestId = DorberoId.CurrentAccount.id;
		Show();
		Assert.True(Shows("EmailOrFBConnection"));
		Click("connectViaEmailButton");
		// A device culture with its own casing rules (Turkish "I") still sends the plain address.
		var culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("tr-TR");
		try
		{
			SubmitEmail("Player@Example.IO");
		}
		finally
		{
			// Restored in finally so the Turkish culture never leaks into other tests.
			CultureInfo.CurrentCulture = culture;
		}
		Assert.True(Shows("CodeEntering"));
		// The address is lowercased, and the server records the code under that form, so
		// SubmitCode uses it.
		Assert.Contains("player@example.io", Texts());

		SubmitCode("player@example.io");
		Assert.True(Shows("SuccessfulConnection"));
		Assert.True(DorberoId.CurrentAccount.isRegistered);
		// Signing in keeps the guest's id, so the guest account becomes the registered one.
		Assert.Equal(guestId, DorberoId.CurrentAccount.id);

		Click("acceptButton");
		Assert.True(Shows("Main"));
		Assert.Contains("Game One", Texts());
		Assert.Contains("player@example.io", Texts());
	}

	[Fact]
	public void WrongCode_ShowsErrorAndStays_ExpiredCodeReturnsToEmail()
	{
		const string email = "code@example.com";
		Init();
		Show();
		Click("connectViaEmailButton");
		SubmitEmail(email);
		var code = uint.Parse(Server.SentCodes[email]);
		// Always a different six-digit code: 123456 becomes 123457, and 999999 wraps to 100000.
		SubmitCode(email, (code == 999999 ? 100000 : code + 1).ToString());
		Assert.True(Shows("Error"));
		Assert.Contains("3", Texts());
		Click("closeButton");
		Assert.False(Shows("Error"));
		Assert.True(Shows("CodeEntering"));

		// A zero lifetime expires the sent code; its message contains "4", and closing it returns
		// to the e-mail login with the address still filled in.
		Server.CodeLifetime = TimeSpan.Zero;
		SubmitCode(email);
		Assert.Contains("4", Texts());
		Click("closeButton");
		Assert.True(Shows("LoginWithEmail"));
		Assert.Equal(email, Find<InputField>("emailInputField").text);
		Assert.False(DorberoId.CurrentAccount.isRegistered);
	}

	[Fact]
	public void Facebook_NotLinkedLinksThroughEmailCode_ThenSignsInStraightToMain()
	{
		// With a token that no account is linked to yet, the Facebook button leads to the e-mail
		// login with the Facebook error title; an e-mail sign-in then links it, so after signing
		// out Facebook goes straight to Main.
		Environment.SetEnvironmentVariable("FACEBOOK_ACCESS_TOKEN", "fb-7");
		Init();
		Show();
		Click("connectViaFacebookButton");
		Assert.True(Shows("LoginWithEmail"));
		Assert.True(Shows("facebookErrorTitle"));
		Assert.False(Shows("defaultTitle"));

		SignIn("fb@example.com");
		SignOut(remember: false);
		Assert.True(Shows("EmailOrFBConnection"));
		Assert.False(DorberoId.CurrentAccount.isRegistered);

		Click("connectViaFacebookButton");
		Assert.True(Shows("Main"));
		Assert.True(DorberoId.CurrentAccount.isRegistered);
		Assert.Contains("fb@example.com", Texts());
	}

	[Fact]
	public void Facebook_CancelledDialogReenablesButtonsWithoutError()
	{
		// No Facebook token is set here (the constructor clears it), so the Facebook login is
		// cancelled and the buttons must be usable again.
		Init();
		Show();
		Click("connectViaFacebookButton");
		Assert.True(Shows("EmailOrFBConnection"));
		Assert.False(Shows("Error") || Shows("NoConnection"));
		Assert.True(Find<Button>("connectViaFacebookButton").interactable);
		Click("connectViaEmailButton");
		Assert.True(Shows("LoginWithEmail"));
	}

	[Fact]
	public void Apple_SignsInToMainOnIPhone()
	{
		Restart(RuntimePlatform.IPhonePlayer);
		// BackOffice is initialized before DorberoId on this platform, as Android needs in
		// Init_Failures.
		BackOffice.Init();
		Environment.SetEnvironmentVariable("APPLE_ID_USER", "apple7");
		Init();
		Show();
		Click("connectViaAppleButton");
		Assert.True(Shows("Main"));
		Assert.True(DorberoId.CurrentAccount.isRegistered);
		// The address shown is built from the Apple user value, here "apple7".
		Assert.Contains("apple7@privaterelay.appleid.example", Texts());
	}
}
