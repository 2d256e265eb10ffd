using Newtonsoft.Json;

namespace BackOfficeSDK
{
	[JsonObject(MemberSerialization.OptIn)]
	internal class ErrorData
	{
		/// <summary>
		/// Only the "code" and "msg" keys are read, since members are opt-in.
		/// </summary>
		[JsonProperty(PropertyName = "code")]
		public int code;
		[JsonProperty(PropertyName = "msg")]
		public string msg;
	}
}
