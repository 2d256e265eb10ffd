/*
 * Tests that drive the account overlay through the SdkTest helpers against the local id server:
 * remembering and resuming a saved account, signing out of all devices, closing the overlay by
 * quit or Escape, opening other apps or store pages, linking Facebook in settings, and recovering
 * when the connection is lost. Each step clicks a named control and then asserts which windows,
 * texts and current account result.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BackOfficeSDK.Tests;

public class AccountTests : SdkTest
{
	[Fact]
	public void SavedAccount_RememberedOnSignOut_SelectResumes_RemovingLastGoesToLogin()
	{
		const string email = "saved@example.com";
		Init();
		Show();
		SignIn(email);
		// The id is kept so the test can check that selecting the saved account later resumes the
		// same account.
		var id = DorberoId.CurrentAccount.id;
		SignOut(remember: true);
		Assert.True(Shows("ConnectedAccount"));
		Assert.False(DorberoId.CurrentAccount.isRegistered);

		// Restart keeps DataPath, so the remembered e-mail must survive into the new run and be
		// offered on the ConnectedAccount window.
		Restart();
		Init();
		Show();
		Assert.True(Shows("ConnectedAccount"));
		Assert.Contains(email, Texts());
		Click("selectButton");
		Assert.True(Shows("Main"));
		Assert.Equal(id, DorberoId.CurrentAccount.id);
		Assert.True(DorberoId.CurrentAccount.isRegistered);

		SignOut(remember: true);
		// Removing the only saved account leaves the login window with no back button and zero
		// saved e-mails.
		Click("removeButton");
		Assert.True(Shows("EmailOrFBConnection"));
		Assert.False(Shows("backButton"));
		Assert.Equal(0, Service.LocalStorage.GetSavedEmailsCount());
	}

	[Fact]
	public void SignOutAllDevices_EndsOtherSessions_WhichGoToLogin_QuitThenReinitsAGuest()
	{
		const string email = "all@example.com";
		Init();
		Show();
		SignIn(email);
		var ended = DorberoId.CurrentAccount;
		Click("quitButton");
		var first = Service;

		// A second device is imitated by its own data folder below DataPath and its own service,
		// talking to the same server; first keeps the first device's service for later.
		Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(DataPath, "other device")).FullName;
		Service = new DorberoIdService(new DorberoIdFactory());
		DorberoId.OverrideService(Service);
		var other = new Listener();
		DorberoId.Init(other);
		Run();
		DorberoId.Show(other);
		Run();
		SignIn(email);
		// The all-devices button also ends the session still held by the first device's service.
		SignOut(remember: false, "signOutAllDevicesButton");
		Assert.True(Shows("EmailOrFBConnection"));
		Assert.False(DorberoId.CurrentAccount.isRegistered);
		Click("quitButton");

		// Back on the first device, whose session was ended elsewhere, the overlay shows a message
		// containing "7"; closing it lands on login with no current account.
		DorberoId.OverrideService(first);
		Show();
		Assert.Contains("7", Texts());
		Click("closeButton");
		Assert.True(Shows("EmailOrFBConnection"));
		Assert.Null(DorberoId.CurrentAccount);

		// Quitting with no account closes the overlay and reports a new guest, different from the
		// ended account, which becomes current.
		Click("quitButton");
		Assert.False(Shows("UICanvas(Clone)"));
		var guest = L.Closed.Last();
		Assert.False(guest.isRegistered);
		Assert.NotEqual(ended.id, guest.id);
		Assert.Same(guest, DorberoId.CurrentAccount);
	}

	[Fact]
	public void QuitAndEscape_WithAccount_CloseTheOverlay_EscapeActsAsBackWhereShown()
	{
		Init();
		Show();
		Click("connectViaEmailButton");
		// On the e-mail login window Escape acts as back, returning to the choice window without
		// closing the overlay.
		Escape();
		Assert.True(Shows("EmailOrFBConnection"));
		Assert.Empty(L.Closed);

		// Escape on the choice window closes the overlay, reporting the same account that
		// OnInitialized received.
		Escape();
		Assert.False(Shows("UICanvas(Clone)"));
		Assert.Same(L.Initialized, L.Closed.Single());

		Show();
		// The background quit button closes as well, adding a second Closed entry.
		Click("backgroundQuitButton");
		Assert.False(Shows("UICanvas(Clone)"));
		Assert.Equal(2, L.Closed.Count);
	}

	[Fact]
	public void Apps_EditorInstallOpensStorePage_AndroidOpensInstalledAppOrMarket()
	{
		Init();
		Show();
		SignIn("apps@example.com");
		Click("installButton");
		Assert.Equal("https://play.google.com/store/apps/details?id=com.example.game2", EngineHost.OpenedUrls.Single());

		// Restart clears the URL opened in the editor, so Single checks only Android's. The
		// package variable marks game3 as installed (opened as an app) while game2 is not (sent to
		// the market URL).
		Restart(RuntimePlatform.Android);
		BackOffice.Init();
		Environment.SetEnvironmentVariable("ANDROID_INSTALLED_PACKAGES", "com.example.game3");
		Init();
		Show();
		Click("openAppButton");
		Assert.Equal("com.example.game3", EngineHost.OpenedApps.Single());
		Click("installButton");
		Assert.Equal("market://details?id=com.example.game2", EngineHost.OpenedUrls.Single());
	}

	[Fact]
	public void Settings_LinkShowsFacebookName_UnlinkRestoresLinkButton()
	{
		Init();
		Show();
		SignIn("settings@example.com");
		Click("settingsButton");
		// Set after entering settings and before the link click, so the Facebook login started by
		// that click gets "fb-name", later shown as the linked name.
		Environment.SetEnvironmentVariable("FACEBOOK_ACCESS_TOKEN", "fb-name");
		Click("linkFacebookButton");
		Assert.Contains("fb-name", Texts());
		Assert.False(Shows("linkFacebookButton"));

		Click("unlinkFacebookButton");
		Assert.True(Shows("linkFacebookButton"));
		Assert.DoesNotContain("fb-name", Texts());
		// Unlinking notifies the listener exactly once.
		Assert.Equal(1, L.Unlinked);
		Click("backButton");
		Assert.True(Shows("Main"));
	}

	[Fact]
	public void NoConnection_RetryResendsOnceBack_CloseResolvesAsError()
	{
		const string email = "offline@example.com";
		Init();
		Show();
		Click("connectViaEmailButton");
		// Disposing the server imitates a lost connection: NoConnection appears over the still
		// visible e-mail login.
		Server.Dispose();
		SubmitEmail(email);
		Assert.True(Shows("NoConnection"));
		Assert.True(Shows("LoginWithEmail"));

		// Restarting on the same Port keeps the host address set earlier valid; retry sends the
		// e-mail once more and the server records a code for it.
		StartServer(Port);
		Click("retryButton");
		Assert.False(Shows("NoConnection"));
		Assert.True(Shows("CodeEntering"));
		Assert.True(Server.SentCodes.ContainsKey(email));

		// A second outage at code submission; closing the message returns to code entry with the
		// submit button enabled and the account still a guest.
		Server.Dispose();
		SubmitCode(email, "123456");
		Assert.True(Shows("NoConnection"));
		Click("closeButton");
		Assert.False(Shows("NoConnection") || Shows("Error"));
		Assert.True(Shows("CodeEntering"));
		Assert.True(Find<Button>("submitCodeButton").interactable);
		Assert.False(DorberoId.CurrentAccount.isRegistered);
	}
}
