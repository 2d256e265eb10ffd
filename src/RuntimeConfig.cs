/*
 * Config flags and the runtime config lookup. Each flag extension tests one bit of the server's
 * flags. RuntimeConfig looks a key up in the active A/B data first and falls back to the base
 * configs. Parse methods return the caller's default when the key is absent or cannot be
 * converted.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace BackOfficeSDK
{
	[Flags]
	public enum ConfigResponseFlags
	{
		Keep = 1,
		Filtered = 2,
		Missed = 4
	}

	public static class ConfigResponseFlagsExtensions
	{
		public static bool IsKeep(this ConfigResponseFlags flags)
		{
			// Masks one bit, so other flags don't matter: flags 3 gives IsKeep true and IsMissed
			// false.
			return (flags & ConfigResponseFlags.Keep) == ConfigResponseFlags.Keep;
		}
		public static bool IsFiltered(this ConfigResponseFlags flags)
		{
			return (flags & ConfigResponseFlags.Filtered) == ConfigResponseFlags.Filtered;
		}
		public static bool IsMissed(this ConfigResponseFlags flags)
		{
			return (flags & ConfigResponseFlags.Missed) == ConfigResponseFlags.Missed;
		}
	}

	public struct RuntimeConfig
	{
		public ulong sync;
		public AbConfig ab;
		public ConfigOrigin origin;
		public Dictionary<string, JToken> configs;

		public T ParseConfigWithoutAb<T>(string key, T defaultValue = default(T))
		{
			T result;
			if (TryParseConfigWithoutAb(key, out result))
			{
				return result;
			}
			else
			{
				return defaultValue;
			}
		}

		public bool TryParseConfigWithoutAb<T>(string key, out T result)
		{
			// Conversion uses JToken.ToObject. A missing key, null configs or a failed conversion
			// all end with false and default(T), since the exception is swallowed.
			if(configs != null && configs.ContainsKey(key))
			{
				try
				{
					var token = configs[key];
					result = token.ToObject<T>();
					return true;
				}
				catch
				{
				}
			}
			result = default(T);
			return false;
		}

		public T ParseConfig<T>(string key, T defaultValue = default(T))
		{
			T result;
			if (TryParseConfig(key, out result))
			{
				return result;
			}
			else
			{
				return defaultValue;
			}
		}

		public bool TryParseConfig<T>(string key, out T result)
		{
			// The A/B value wins when its TryParseData succeeds. If there is no A/B or it has no
			// usable value, the base config is tried.
			if(ab != null)
			{
				if(ab.TryParseData(key, out result))
				{
					return true;
				}
			}
			return TryParseConfigWithoutAb(key, out result);
		}
	}
}
