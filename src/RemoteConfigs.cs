using System;
using JetBrains.Annotations;

namespace BackOfficeSDK
{
	/// <summary>
	/// Public entry point of the remote configs. The service is created lazily on first use and
	/// shared by all calls.
	/// </summary>
	public static class RemoteConfigs
	{
		private static RemoteConfigsService _service;

		private static RemoteConfigsService Service
		{
			get
			{
				if (_service == null)
				{
					_service = new RemoteConfigsService();
				}
				return _service;
			}
		}

		public static bool IsInitialized => Service.IsInitialized;

		/// <summary>
		/// Handlers stay on the service that was current when they were added.
		/// </summary>
		public static event Action<ConfigResponse> FetchCompleted
		{
			add { Service.FetchCompleted += value; }
			remove { Service.FetchCompleted -= value; }
		}

		public static void Init(string applicationVersion)
		{
			Service.Init(applicationVersion);
		}

		public static void Fetch(ConfigFilters filters)
		{
			Service.Fetch(filters);
		}

		public static void ApplyAb()
		{
			Service.ApplyAb();
		}

		public static void ResetAb()
		{
			Service.ResetAb();
		}

		public static void ResetAll()
		{
			Service.ResetAll();
		}

		public static RuntimeConfig GetRuntimeConfig()
		{
			return Service.GetRuntimeConfig();
		}

		/// <summary>
		/// Passing null turns off remote configs logging.
		/// </summary>
		public static void SetLogger([CanBeNull] ILogger logger)
		{
			RemoteConfigsDebug.currentLogger = logger;
		}

		/// <summary>
		/// Replaces the shared service. Later calls use the new one.
		/// </summary>
		internal static void OverrideService(RemoteConfigsService service)
		{
			_service = service;
		}
	}
}
