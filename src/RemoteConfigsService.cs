/*
 * Keeps the remote config state. Init loads the cached sync value, configs and A/B data into the
 * runtime config. Fetch posts filters plus app id, sync, version, platform and current A/B group.
 * The response's configs are merged and saved. Unless the Keep flag is set, the current A/B is
 * cleared and the server's A/B is held pending until ApplyAb. Every A/B change is pushed to
 * BackOffice analytics, with 0/0 when there is none. FetchCompleted fires after each fetch, on
 * success or failure.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BackOfficeSDK
{
	class RemoteConfigsService
	{
		readonly ConfigsLocalStorage _localStorage = new ConfigsLocalStorage();

		string _applicationVersion;
		/// <summary>
		/// A/B config received from the server but not yet active; only ApplyAb promotes it.
		/// </summary>
		AbConfig _newAbConfig;
		/// <summary>
		/// A struct, so GetRuntimeConfig hands out a copy. Its configs dictionary and ab object are
		/// still the same instances this service changes.
		/// </summary>
		RuntimeConfig _runtimeConfig;

		public event Action<ConfigResponse> FetchCompleted;


		public RemoteConfigsService()
		{
		}


		public bool IsInitialized { get; private set; }


		public void Init(string applicationVersion)
		{
			// A second Init only logs an error, so the cached state is loaded just once.
			if (IsInitialized)
			{
				RemoteConfigsDebug.LogError("Remote Configs has been already initialized");
				return;
			}

			_applicationVersion = applicationVersion;

			FetchLocalConfigs();

			IsInitialized = true;

			// SetAbInfo already ran while loading the cache. If BackOffice was not ready then, it
			// runs again from the Initialize event.
			if (!BackOffice.IsInitialized)
			{
				BackOffice.Initialize += OnBackOfficeInitialize;
			}

			if (RemoteConfigsDebug.IsEnabled())
			{
				var message = $"Iitialize\nsync = {_runtimeConfig.sync}\nab = {JsonConvert.SerializeObject(_runtimeConfig.ab)}\nconfigs = {JsonConvert.SerializeObject(_runtimeConfig.configs)}";
				RemoteConfigsDebug.LogDebug(message);
			}
		}

		public void Fetch(ConfigFilters filters)
		{
			FetchRemoteConfigs(filters);
		}

		public void ResetAll()
		{
			// Sync drops to 0, so the next fetch sends "$" = 0, and the stored A/B and configs are
			// removed.
			_runtimeConfig.origin = ConfigOrigin.Default;
			_runtimeConfig.sync = 0;
			_localStorage.SaveSyncValue(0);
			SetAbConfigRuntime(null);
			_localStorage.SaveAb(null);
			_localStorage.SaveConfigs(null);

			if (RemoteConfigsDebug.IsEnabled())
			{
				RemoteConfigsDebug.LogDebug("Reset All");
			}
		}

		public void ResetAb()
		{
			SetAbConfigRuntime(null);
			_localStorage.SaveAb(null);

			if (RemoteConfigsDebug.IsEnabled())
			{
				RemoteConfigsDebug.LogDebug("Reset A/B");
			}
		}

		public void ApplyAb()
		{
			// Does nothing when no A/B is pending. Otherwise it becomes active, is saved, and the
			// pending slot is emptied so a second call is a no-op.
			if (_newAbConfig != null)
			{
				SetAbConfigRuntime(_newAbConfig);
				_localStorage.SaveAb(_newAbConfig.data);
				_newAbConfig = null;
				if (RemoteConfigsDebug.IsEnabled())
				{
					var message = $"Apply new A/B\nab = {JsonConvert.SerializeObject(_runtimeConfig.ab)}";
					RemoteConfigsDebug.LogDebug(message);
				}
			}
		}

		public RuntimeConfig GetRuntimeConfig()
		{
			return _runtimeConfig;
		}



		private void OnBackOfficeInitialize(bool success)
		{
			UpdateAbGroupInAnalytics();
		}

		private void SetAbConfigRuntime(AbConfig abConfig)
		{
			_runtimeConfig.ab = abConfig;
			UpdateAbGroupInAnalytics();
		}

		private void UpdateAbGroupInAnalytics()
		{
			// An id and group of 0 tell analytics the user is in no A/B group.
			if (_runtimeConfig.ab != null)
			{
				BackOffice.SetAbInfo(_runtimeConfig.ab.data.id, _runtimeConfig.ab.data.groupId);
			}
			else
			{
				BackOffice.SetAbInfo(0, 0);
			}
		}

		private void FetchLocalConfigs()
		{
			_runtimeConfig.sync = _localStorage.GetSyncValue();
			_runtimeConfig.origin = ConfigOrigin.Cached;
			_runtimeConfig.configs = _localStorage.GetConfigs();

			var abConfig = CreateAbConfig(_localStorage.GetAb());
			SetAbConfigRuntime(abConfig);
		}

		private void FetchRemoteConfigs(ConfigFilters filterParams)
		{
			// The server is picked by the settings' production flag.
			var url = DorberoSettings.Instance.IsProduction ? "https://ab-config.dorbero.com/" : "https://ab-config-test.dorbero.com/";

			// The filter map is copied, then fixed keys are added with Dictionary.Add. A filter
			// already holding "#", "$", "v" or "p" makes Add throw ArgumentException.
			var requestData = new Dictionary<string, object>(filterParams.map);
			requestData.Add("#", DorberoSettings.Instance.ApplicationId);
			requestData.Add("$", _runtimeConfig.sync);
			requestData.Add("v", _applicationVersion);
			requestData.Add("p", BackOffice.GetPlatformId());

			// Any "ab" from the filters is dropped, so only the active group, if there is one, is
			// sent.
			requestData.Remove("ab");
			if (_runtimeConfig.ab != null)
			{
				requestData.Add("ab", _runtimeConfig.ab.GetGroupId());
			}

			var userAgent = RemoteConfigsConstants.GetUserAgentString();

			var request = new ServerPostRequest<Dictionary<string, object>, FetchConfigsResponseData>(url, requestData, userAgent, RemoteConfigsDebug.currentLogger);
			request.Send().Done(OnFetchRemoteConfigs);
		}

		private void OnFetchRemoteConfigs(ServerResponse<FetchConfigsResponseData> response)
		{
			if (!response.isError)
			{
				_runtimeConfig.origin = ConfigOrigin.Remote;
				var data = response.data;
				_runtimeConfig.sync = data.sync;
				_localStorage.SaveSyncValue(data.sync);
				AddNewConfigs(data.newConfigs);
				// Keep is bit 1. Flags 5 (Keep|Missed) leave the active A/B as is. Flags 2
				// (Filtered) put the server's A/B in the pending slot and clear the active one at
				// once, so no A/B applies until ApplyAb.
				if (!data.flags.IsKeep())
				{
					_newAbConfig = CreateAbConfig(data.ab);
					SetAbConfigRuntime(null);
					_localStorage.SaveAb(null);
				}
			}

			// Listeners hear about failures too: success is false, no A/B is passed and flags are
			// 0.
			if (FetchCompleted != null)
			{
				ConfigResponse configResponse = new ConfigResponse();
				configResponse.success = !response.isError;
				// On success this reports whatever A/B is pending. After a Keep response, that can
				// be one left over from an earlier fetch.
				configResponse.newAbConfig = response.isError ? null : _newAbConfig;
				configResponse.flags = response.isError ? 0 : response.data.flags;
				FetchCompleted.Invoke(configResponse);
			}
		}

		private void AddNewConfigs(Dictionary<string, JToken> newConfigs)
		{
			// The first fetch adopts the server dictionary. Later fetches merge key by key: with
			// cached {a:1,b:2} and new {b:3,c:4}, the result is {a:1,b:3,c:4}.
			if (_runtimeConfig.configs == null)
			{
				_runtimeConfig.configs = newConfigs;
			}
			else
			{
				foreach (var pair in newConfigs)
				{
					if (_runtimeConfig.configs.ContainsKey(pair.Key))
					{
						_runtimeConfig.configs[pair.Key] = pair.Value;
					}
					else
					{
						_runtimeConfig.configs.Add(pair.Key, pair.Value);
					}
				}
			}

			// The merged set is persisted, so the next Init starts from it.
			_localStorage.SaveConfigs(_runtimeConfig.configs);
		}

		private AbConfig CreateAbConfig(AbData data)
		{
			return data != null ? new AbConfig(data) : null;
		}
	}
}
