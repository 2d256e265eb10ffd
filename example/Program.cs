// The host's part: a console player that does what the engine's player loop would do for a game
// that uses the SDK. It starts the SDK's own DorberoIdUsageExample, runs frames on the engine
// stand-in, prints what the overlay shows and takes typed clicks.
using BackOfficeSDK;
using UnityEngine;
using UnityEngine.UI;

Application.platform = Enum.Parse<RuntimePlatform>(Option("--platform") ?? nameof(RuntimePlatform.LinuxEditor));
// The value is WIDTHxHEIGHT, for example "1280x720" gives 1280 and 720. A value without an x
// throws at screen[1].
var screen = (Option("--screen") ?? "1920x1080").Split('x');
Screen.SetResolution(int.Parse(screen[0]), int.Parse(screen[1]), true);

// This matches a game. Off the editor the sign-in module waits for BackOffice.Init.
if (!Application.isEditor)
{
	BackOffice.Init();
}
var example = new DorberoIdUsageExample();
example.Init();
RunAndPrint();

string line;
while ((line = Console.ReadLine()) != null)
{
	// The line is split into at most three parts, so the third keeps its inner spaces. "type Email
	// a b" gives the text "a b".
	var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
	if (words.Length == 0)
	{
		continue;
	}
	Console.WriteLine($"> {line.Trim()}");
	switch (words[0])
	{
		case "show":
			example.ShowOverlay();
			break;
		case "click" when words.Length > 1:
			// A name with spaces is joined back from the second and third parts.
			Click(string.Join(' ', words.Skip(1)));
			break;
		case "type" when words.Length > 1:
			Type(words[1], words.Length > 2 ? words[2] : "");
			break;
		case "escape":
			EngineHost.PressKey(KeyCode.Escape);
			break;
		case "configs":
			// The third part can still hold several pairs, so it is split again on spaces.
			FetchConfigs(words.Skip(1).SelectMany(w => w.Split(' ', StringSplitOptions.RemoveEmptyEntries)));
			break;
		case "apply-ab":
			RemoteConfigs.ApplyAb();
			break;
		case "reset-ab":
			RemoteConfigs.ResetAb();
			break;
		case "reset-all":
			RemoteConfigs.ResetAll();
			break;
		case "exit":
			return;
		default:
			Console.WriteLine("commands: show | click <name> | type <name> <text> | escape | configs [key=value ...] | apply-ab | reset-ab | reset-all | exit");
			// An unknown command skips the frame run and the print below.
			continue;
	}
	RunAndPrint();
}

string Option(string name)
{
	var index = Array.IndexOf(args, name);
	// This gives null when the flag is absent or is the last argument.
	return index >= 0 && index + 1 < args.Length ? args[index + 1] : null;
}

void FetchConfigs(IEnumerable<string> pairs)
{
	// Init and the FetchCompleted subscription happen once, so later fetches don't print the
	// result twice.
	if (!RemoteConfigs.IsInitialized)
	{
		RemoteConfigs.Init("1.0.0");
		RemoteConfigs.FetchCompleted += response => Console.WriteLine(
			$"fetch: success={response.success} flags={response.flags} new A/B group={response.newAbConfig?.GetGroupId().ToString() ?? "none"}");
	}
	var filters = new ConfigFilters();
	foreach (var pair in pairs.Select(p => p.Split('=', 2)))
	{
		// A key without "=" sends an empty string. A repeated key keeps its last value.
		filters.map[pair[0]] = pair.Length > 1 ? pair[1] : "";
	}
	RemoteConfigs.Fetch(filters);
}

void Click(string name)
{
	// Only an object whose Selectable is a Button or Toggle counts. Among objects with the same
	// name, the first in depth-first order wins.
	var target = Visible().Select(o => o.name == name ? o.GetComponent<Selectable>() : null).FirstOrDefault(s => s is Button || s is Toggle);
	if (target == null)
	{
		Console.WriteLine($"no visible button or toggle '{name}'");
	}
	else if (!target.interactable)
	{
		Console.WriteLine($"'{name}' is not interactable");
	}
	else if (target is Toggle toggle)
	{
		toggle.isOn = !toggle.isOn;
	}
	else
	{
		((Button)target).onClick.Invoke();
	}
}

void Type(string name, string text)
{
	var field = Visible().Select(o => o.name == name ? o.GetComponent<InputField>() : null).FirstOrDefault(f => f != null);
	if (field == null)
	{
		Console.WriteLine($"no visible input field '{name}'");
	}
	else
	{
		field.text = text;
	}
}

IEnumerable<GameObject> Visible()
{
	// Only active roots are searched, and below them only children whose activeSelf is true, so a
	// hidden subtree is skipped whole.
	return EngineHost.RootObjects.Where(o => o.activeInHierarchy).SelectMany(o => Below(o.transform));
}

IEnumerable<GameObject> Below(Transform transform)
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

void RunAndPrint()
{
	// It waits at most 20 seconds, then prints the current state anyway.
	if (!EngineHost.RunUntilIdle(TimeSpan.FromSeconds(20)))
	{
		Console.WriteLine("(still waiting for the server)");
	}
	foreach (var o in Visible())
	{
		// Any component deriving from BackOfficeSDK.Window marks the object as a window heading.
		if (o.GetComponents<MonoBehaviour>().Any(c => IsWindow(c.GetType())))
		{
			Console.WriteLine($"== {o.name}");
		}
		else
		{
			PrintElement(o);
		}
	}
	if (RemoteConfigs.IsInitialized)
	{
		var config = RemoteConfigs.GetRuntimeConfig();
		Console.WriteLine($"configs ({config.origin}, sync {config.sync}, A/B group {config.ab?.GetGroupId().ToString() ?? "none"}):");
		// Configs can be null before anything is loaded.
		foreach (var pair in config.configs ?? new())
		{
			Console.WriteLine($"  {pair.Key} = {config.ParseConfig<Newtonsoft.Json.Linq.JToken>(pair.Key)?.ToString(Newtonsoft.Json.Formatting.None)}");
		}
	}
	var account = DorberoId.CurrentAccount;
	Console.WriteLine(account == null ? "account: none" : $"account: id {account.id}, {(account.isRegistered ? "registered" : "guest")}");
	foreach (var url in EngineHost.OpenedUrls)
	{
		Console.WriteLine($"opened URL: {url}");
	}
	foreach (var app in EngineHost.OpenedApps)
	{
		Console.WriteLine($"opened app: {app}");
	}
	// The lists are cleared after each print, so each print shows only what was opened since the
	// last one.
	EngineHost.OpenedUrls.Clear();
	EngineHost.OpenedApps.Clear();
}

void PrintElement(GameObject o)
{
	if (o.GetComponent<InputField>() is InputField field)
	{
		Console.WriteLine($"  [{o.name}: {field.text}]{(field.interactable ? "" : " (disabled)")}");
	}
	else if (o.GetComponent<Toggle>() is Toggle toggle)
	{
		Console.WriteLine($"  [{(toggle.isOn ? "x" : " ")}] {o.name}{(toggle.interactable ? "" : " (disabled)")}");
	}
	else if (o.GetComponent<Button>() is Button button)
	{
		Console.WriteLine($"  <{o.name}>{(button.interactable ? "" : " (disabled)")}");
	}
	else if (o.GetComponent<Text>() is Text text && !string.IsNullOrEmpty(text.text))
	{
		Console.WriteLine($"  {text.text}");
	}
	else if (o.GetComponent<Animator>() is Animator animator && (animator.GetBool("Visible") || animator.GetBool("Loading")))
	{
		// A loader view shows through its animated element's animator, an account row through its own.
		Console.WriteLine($"  (loading: {(animator.GetBool("Visible") ? o.transform.parent.parent : o.transform.parent).name})");
	}
}

// The type is matched by full name and its base types are walked until null.
bool IsWindow(Type type)
{
	return type != null && (type.FullName == "BackOfficeSDK.Window" || IsWindow(type.BaseType));
}
