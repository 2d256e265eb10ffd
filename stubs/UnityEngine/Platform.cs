// Stand-in for the engine's view of the device: Application, Screen, Input, PlayerPrefs, Debug and
// the Java side of the SDK's Android plugin. Values a host or test changes are settable here.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17,
		tvOS = 31,
	}

	public static class Application
	{
		private static string s_PersistentDataPath;

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxEditor;

		public static bool isEditor
		{
			get
			{
				return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor
					|| platform == RuntimePlatform.LinuxEditor;
			}
		}

		public static string unityVersion
		{
			// This is a fixed string here. In Unity it names the version of the engine that runs
			// the player.
			get { return "2021.3.45f1"; }
		}

		/// <summary>
		/// This property can be set here, and the setter creates the folder. In Unity it is
		/// read-only, and the platform chooses the path.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				if (s_PersistentDataPath == null)
				{
					var root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					var product = Assembly.GetEntryAssembly()?.GetName().Name ?? "Player";
					persistentDataPath = Path.Combine(string.IsNullOrEmpty(root) ? Path.GetTempPath() : root, "unity3d", product);
				}
				return s_PersistentDataPath;
			}
			set
			{
				Directory.CreateDirectory(value);
				s_PersistentDataPath = value;
			}
		}

		/// <summary>
		/// Nothing is opened here. The URL is printed and added to EngineHost.OpenedUrls, whereas
		/// Unity passes it to the system to open.
		/// </summary>
		public static void OpenURL(string url)
		{
			Console.WriteLine($"[OpenURL] {url}");
			EngineHost.OpenedUrls.Add(url);
		}
	}

	public enum ScreenOrientation
	{
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1920;

		public static int height { get; private set; } = 1080;

		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.AutoRotation;

		/// <summary>
		/// fullscreen is ignored here and only the size is kept. In Unity the call also switches
		/// the fullscreen mode.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}

		internal static void ResetToDefaults()
		{
			SetResolution(1920, 1080, true);
			orientation = ScreenOrientation.AutoRotation;
		}
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key)
		{
			return EngineHost.IsKeyDown(key);
		}
	}

	// Kept as a JSON object in <persistentDataPath>/PlayerPrefs.json, written on every change.
	public static class PlayerPrefs
	{
		private static JObject s_Values;
		private static string s_LoadedFrom;

		public static string GetString(string key, string defaultValue)
		{
			return Values()[key] is JValue value && value.Type == JTokenType.String ? (string)value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values()[key] = value ?? "";
			Save();
		}

		public static bool HasKey(string key)
		{
			return Values().ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Values().Remove(key);
			Save();
		}

		public static void Save()
		{
			File.WriteAllText(FilePath(), Values().ToString());
		}

		internal static void Forget()
		{
			s_Values = null;
			s_LoadedFrom = null;
		}

		private static string FilePath()
		{
			return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		}

		private static JObject Values()
		{
			var file = FilePath();
			if (s_Values == null || s_LoadedFrom != file)
			{
				s_LoadedFrom = file;
				s_Values = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
			}
			return s_Values;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine(message);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Log(string.Format(format, args));
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			LogError(string.Format(format, args));
		}
	}

	// Only the SDK's own plugin class exists, as on a device that ships it; anything else throws.
	public class AndroidJavaClass
	{
		private const string PluginClass = "com.dornero.backoffice.unity.BackOfficeUnity";

		private readonly string m_ClassName;

		public AndroidJavaClass(string className)
		{
			if (className != PluginClass)
			{
				throw new InvalidOperationException($"java.lang.ClassNotFoundException: {className}");
			}
			m_ClassName = className;
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return (T)Call(methodName, args);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Call(methodName, args);
		}

		private object Call(string methodName, object[] args)
		{
			switch (methodName)
			{
				case "getDeviceId":
					return StoredId("android_device_id");
				case "getAdvertiseId":
					return StoredId("android_advertise_id");
				case "isAppInstalled":
					var installed = Environment.GetEnvironmentVariable("ANDROID_INSTALLED_PACKAGES") ?? "";
					return installed.Split(',').Select(p => p.Trim()).Contains((string)args[0]);
				case "openInstalledApp":
					Console.WriteLine($"[OpenApp] {args[0]}");
					EngineHost.OpenedApps.Add((string)args[0]);
					return null;
				default:
					throw new InvalidOperationException($"java.lang.NoSuchMethodError: no static method '{methodName}' in {m_ClassName}");
			}
		}

		// A random id made once and kept in persistentDataPath, like an id of the installed app.
		private static string StoredId(string fileName)
		{
			var file = Path.Combine(Application.persistentDataPath, fileName);
			if (!File.Exists(file))
			{
				File.WriteAllText(file, Guid.NewGuid().ToString("N"));
			}
			return File.ReadAllText(file).Trim();
		}
	}
}
