using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BackOfficeSDK
{
	/// <summary>
	/// JSON shapes of the remote-config fetch response. OptIn serialization maps only fields marked
	/// with JsonProperty, and the short property names are the wire keys.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	class FetchConfigsResponseData
	{
		/// <summary>
		/// The server's sync value. RemoteConfigsService stores it and sends it back as "$" on the
		/// next fetch.
		/// </summary>
		[JsonProperty(PropertyName = "$")]
		public ulong sync;
		[JsonProperty(PropertyName = "f")]
		public ConfigResponseFlags flags;
		[JsonProperty(PropertyName = "ab")]
		public AbData ab;
		/// <summary>
		/// Changed configs only; they are merged into the cached set, not swapped in as a whole.
		/// </summary>
		[JsonProperty(PropertyName = "configs")]
		public Dictionary<string, JToken> newConfigs;
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class AbData
	{
		[JsonProperty(PropertyName = "id")]
		public int id;
		[JsonProperty(PropertyName = "key")]
		public string key;
		[JsonProperty(PropertyName = "gid")]
		public int groupId;
		/// <summary>
		/// Group id as a single character, alongside the numeric groupId.
		/// </summary>
		[JsonProperty(PropertyName = "g")]
		public char characterGroupId;
		[JsonProperty(PropertyName = "u")]
		public int endUnixTime;
		[JsonProperty(PropertyName = "v")]
		public Dictionary<string, JToken> values;
	}
}
