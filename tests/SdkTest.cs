/*
 * Shared harness for the SDK tests. Each test gets a temporary data folder, a copy of
 * configs.json, a local id server and fresh SDK services; Restart imitates a new program run on
 * the same device data. Helpers find visible controls by name, click or type into the stub widgets
 * and then pump the engine until idle, and Listener records every callback. Tests run one at a
 * time because they share process-wide state: environment variables, Application fields and the
 * static DorberoId, BackOffice and RemoteConfigs services.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BackOfficeSDK.Tests;

public class Listener : IDorberoIdInitializationListener, IDorberoIdOverlayListener
{
	/// <summary>
	/// Initialized holds the last account reported; Failures, Errors and Closed keep every report
	/// in order; Unlinked counts Facebook unlinks.
	/// </summary>
	public Account Initialized;
	public readonly List<string> Failures = new();
	public readonly List<string> Errors = new();
	public readonly List<Account> Closed = new();
	public int Unlinked;

	public void OnInitialized(Account account) => Initialized = account;
	public void OnInitializationFailed(Account account, string reason) => Failures.Add(reason);
	public void OnOverlayClosed(Account account) => Closed.Add(account);
	public void OnOverlayError(string reason) => Errors.Add(reason);
	public void OnFacebookUnlinked() => Unlinked++;

	/// <summary>
	/// Facebook login is handed to DorberoIdUsageExample's handler.
	/// </summary>
	public void OnFacebookLoginRequired(IFacebookTokenCallback callback) =>
		((IDorberoIdOverlayListener)new DorberoIdUsageExample()).OnFacebookLoginRequired(callback);
}

public abstract class SdkTest : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance per test, so each test gets its own folder, deleted in Dispose.
	/// </summary>
	protected readonly string DataPath = Directory.CreateTempSubdirectory("dorbero-tests").FullName;
	protected readonly string ConfigsPath;
	protected readonly Listener L = new();
	protected IdServer.Server Server;
	protected int Port;
	internal DorberoIdService Service;

	protected SdkTest()
	{
		// These variables are process-wide, so values set by an earlier test are cleared first.
		foreach (var name in new[] { "FACEBOOK_ACCESS_TOKEN", "APPLE_ID_USER", "ANDROID_INSTALLED_PACKAGES" })
		{
			Environment.SetEnvironmentVariable(name, null);
		}
		ConfigsPath = Path.Combine(DataPath, "configs.json");
		File.Copy(Path.Combine(AppContext.BaseDirectory, "configs.json"), ConfigsPath);
		// Start returns the port in use; it is kept in Port so a test can stop the server and
		// bring it back on the same address.
		StartServer(0);
		Restart();
	}

	public void Dispose()
	{
		Server.Dispose();
		EngineHost.Reset();
		Directory.Delete(DataPath, true);
	}

	protected void StartServer(int port)
	{
		Server = new IdServer.Server(ConfigsPath);
		Port = Server.Start(port);
		// Set after Start so the address carries the port actually in use.
		Environment.SetEnvironmentVariable("UNITY_WEB_REQUEST_HOST", $"http://127.0.0.1:{Port}");
	}

	/// <summary>A fresh start of the program on the same device data.</summary>
	protected void Restart(RuntimePlatform platform = RuntimePlatform.LinuxEditor, int width = 1920, int height = 1080)
	{
		EngineHost.Reset();
		Application.platform = platform;
		Screen.SetResolution(width, height, true);
		Application.persistentDataPath = DataPath;
		// Clears BackOffice's static initialization through reflection, since a restart must not
		// inherit it.
		typeof(BackOffice).GetProperty(nameof(BackOffice.IsInitialized)).SetValue(null, false);
		typeof(BackOffice).GetField(nameof(BackOffice.Initialize), BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		// New service objects drop all in-memory state; only the files under DataPath carry over.
		Service = new DorberoIdService(new DorberoIdFactory());
		DorberoId.OverrideService(Service);
		RemoteConfigs.OverrideService(new RemoteConfigsService());
		DorberoId.SetLogger(null);
	}

	/// <summary>
	/// Fails the test if the engine is still busy after 10 seconds.
	/// </summary>
	protected static void Run() => Assert.True(EngineHost.RunUntilIdle(TimeSpan.FromSeconds(10)));

	protected void Init()
	{
		DorberoId.Init(L);
		Run();
		Assert.NotNull(L.Initialized);
	}

	protected void Show()
	{
		DorberoId.Show(L);
		Run();
	}

	/// <summary>
	/// Active root objects, then depth first each child that is itself active; an inactive child
	/// hides its whole subtree.
	/// </summary>
	protected static IEnumerable<GameObject> Visible() =>
		EngineHost.RootObjects.Where(o => o.activeInHierarchy).SelectMany(o => Below(o.transform));

	static IEnumerable<GameObject> Below(Transform transform)
	{
		yield return transform.gameObject;
		for (int i = 0; i < transform.childCount; i++)
		{
			if (transform.GetChild(i).gameObject.activeSelf)
			{
				foreach (var child in Below(transform.GetChild(i)))
				{
					yield return child;
				}
			}
		}
	}

	/// <summary>
	/// Matches a plain object name or a window clone, so Shows("Main") also finds "Window -
	/// Main(Clone)".
	/// </summary>
	protected static bool Shows(string name) => Visible().Any(o => o.name == name || o.name == $"Window - {name}(Clone)");

	/// <summary>
	/// Non-empty texts of visible Text components, in traversal order.
	/// </summary>
	protected static List<string> Texts() =>
		Visible().Select(o => o.GetComponent<Text>()?.text).Where(t => !string.IsNullOrEmpty(t)).ToList();

	protected static T Find<T>(string name) where T : Component
	{
		// The first visible object with that name that has a T; the test fails with a message if
		// there is none.
		var found = Visible().Where(o => o.name == name).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
		Assert.True(found != null, $"no visible {name}");
		return found;
	}

	protected static void Click(string name)
	{
		var target = Find<Selectable>(name);
		// A disabled control cannot be clicked, as for a user. Toggles flip isOn, which fires
		// their event; any other target must be a Button or the cast throws.
		Assert.True(target.interactable, $"{name} is not interactable");
		if (target is Toggle toggle)
		{
			toggle.isOn = !toggle.isOn;
		}
		else
		{
			((Button)target).onClick.Invoke();
		}
		Run();
	}

	/// <summary>
	/// Setting text fires the field's change event synchronously, so no Run is needed.
	/// </summary>
	protected static void Type(string name, string text) => Find<InputField>(name).text = text;

	protected static void Escape()
	{
		EngineHost.PressKey(KeyCode.Escape);
		Run();
	}

	protected static void SubmitEmail(string email)
	{
		Type("emailInputField", email);
		Click("submitEmailButton");
	}

	protected void SubmitCode(string email, string code = null)
	{
		// With no code given, the code the server sent to that address is entered.
		Type("codeInputField", code ?? Server.SentCodes[email]);
		Click("submitCodeButton");
	}

	/// <summary>From a login window, through the e-mail code, to the main window.</summary>
	protected void SignIn(string email)
	{
		// Works from either the choice window or the e-mail login.
		if (Shows("EmailOrFBConnection"))
		{
			Click("connectViaEmailButton");
		}
		SubmitEmail(email);
		SubmitCode(email);
		Click("acceptButton");
		Assert.True(Shows("Main"));
	}

	protected static void SignOut(bool remember, string button = "confirmSignOutButton")
	{
		Click("signOutButton");
		// The checkbox is clicked only when its state differs from the wanted one; button picks
		// which confirmation ends the sign-out.
		if (Find<Toggle>("rememberAccountCheckBox").isOn != remember)
		{
			Click("rememberAccountCheckBox");
		}
		Click(button);
	}
}
