/*
 * Thin static wrappers over static methods of an Android Java bridge class, called through Unity's
 * JNI helpers. The method names must match the Java side exactly.
 */
using UnityEngine;


namespace BackOfficeSDK
{
	class NativeManager
	{
		//
		// Android
		//
		static string ANDROID_CLASS_PATH = "com.dornero.backoffice.unity.BackOfficeUnity";

		static string GET_DEVICE_ID = "getDeviceId";
		static string GET_ADVERTISE_ID = "getAdvertiseId";
		static string IS_APP_INSTALLED = "isAppInstalled";
		static string OPEN_INSTALLED_APP = "openInstalledApp";

		/// <summary>
		/// A new AndroidJavaClass is created for each call rather than kept.
		/// </summary>
		private static AndroidJavaClass GetBridge()
		{
			return new AndroidJavaClass(ANDROID_CLASS_PATH);

		}

		public static string GetDeviceId()
		{
			return GetBridge().CallStatic<string>(GET_DEVICE_ID);
		}

		public static string GetAdvertiseId()
		{
			return GetBridge().CallStatic<string>(GET_ADVERTISE_ID);
		}

		public static bool IsAppInstalled(string packageName)
		{
			// The package name is passed straight through to the Java method as its only argument.
			return GetBridge().CallStatic<bool>(IS_APP_INSTALLED, packageName);
		}

		public static void OpenInstalledApp(string packageName)
		{
			GetBridge().CallStatic(OPEN_INSTALLED_APP, packageName);
		}

		public static string GetLocale()
		{
			return null;
		}
	}
}
