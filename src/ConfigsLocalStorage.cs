using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BackOfficeSDK
{
	/// <summary>
	/// Keeps the last fetch in PlayerPrefs: the sync value as a decimal string, the A/B data and the
	/// configs as JSON. A missing or unreadable value reads as 0 or null.
	/// </summary>
	internal class ConfigsLocalStorage
	{
		private const string SYNC_KEY = "dorbero_remote_configs_sync";
		private const string AB_KEY = "dorbero_remote_configs_ab";
		private const string CONFIGS_KEY = "dorbero_remote_configs";

		public ulong GetSyncValue()
		{
			ulong sync;
			return ulong.TryParse(PlayerPrefs.GetString(SYNC_KEY, null), out sync) ? sync : 0;
		}

		public void SaveSyncValue(ulong sync)
		{
			PlayerPrefs.SetString(SYNC_KEY, sync.ToString());
			PlayerPrefs.Save();
		}

		public AbData GetAb()
		{
			return Read<AbData>(AB_KEY);
		}

		/// <summary>
		/// Null deletes the stored A/B data.
		/// </summary>
		public void SaveAb(AbData ab)
		{
			Write(AB_KEY, ab);
		}

		public Dictionary<string, JToken> GetConfigs()
		{
			return Read<Dictionary<string, JToken>>(CONFIGS_KEY);
		}

		/// <summary>
		/// Null deletes the stored configs.
		/// </summary>
		public void SaveConfigs(Dictionary<string, JToken> configs)
		{
			Write(CONFIGS_KEY, configs);
		}

		private T Read<T>(string key) where T : class
		{
			var json = PlayerPrefs.GetString(key, null);
			if (json != null)
			{
				try
				{
					return JsonConvert.DeserializeObject<T>(json);
				}
				catch (System.Exception e)
				{
					RemoteConfigsDebug.LogError($"Can't parse stored {key}. {e.Message}");
				}
			}
			return null;
		}

		private void Write(string key, object value)
		{
			if (value != null)
			{
				PlayerPrefs.SetString(key, JsonConvert.SerializeObject(value));
			}
			else
			{
				PlayerPrefs.DeleteKey(key);
			}
			PlayerPrefs.Save();
		}
	}
}
